/// <summary>
/// The computer commander of an endless battle, on TeamB: TestAI's waves, outposts and supers.
/// </summary>
public class EndlessAI : TestAI {
}
