/*
 * Checks that one localized key resolves to each edition's own text once that edition is the
 * active user language.
 */
using UnityEngine;
using Xunit;

public class TextsTests
{
    [Theory]
    [InlineData("VAL", "Descarregar")]
    [InlineData("EN_DEMO", "Download")]
    [InlineData("VAL_ES", "Descargar")]
    public void KeyReadsInTheLanguageOfTheEdition(string edition, string text)
    {
        // The lookup reads this shared state, so it must be set first.
        GameState.Instance.ActiveUserLanguaje = edition;
        Assert.Equal(text, Utilities.getLocalizedMessage("descargar"));
    }
}
