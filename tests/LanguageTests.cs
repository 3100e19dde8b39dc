/*
 * Tests that LanguageManager loads the English loadText table into TextStrings, that its tip keys
 * run without gaps from 0, and that ClearAllStrings empties the table again.
 */
using System.Linq;
using Xunit;

public class LanguageTests : EngineTest
{
    [Fact]
    public void AStringTableIsReadForItsLanguageAndClearedAgain()
    {
        LanguageManager strings = new LanguageManager();
        strings.SetNewLanguage(LanguageType.en);
        strings.ReadJsonFileWithStrings("loadText", strings.GetLanguage());

        Assert.Equal("You lose!", strings.TextStrings["YOU_LOSE"]);
        // Loading picks its tip among the keys "0" .. Count - 4.
        Assert.All(Enumerable.Range(0, strings.TextStrings.Count - 3), i => Assert.True(strings.TextStrings.ContainsKey(i.ToString())));

        strings.ClearAllStrings();
        Assert.Empty(strings.TextStrings);
    }
}
