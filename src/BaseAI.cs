/// <summary>
/// The computer commander of a campaign battle, on TeamB: TestAI's waves, outposts and supers
/// with its tables as they are.
/// </summary>
public class BaseAI : TestAI {
}
