/*
 * Loads the shipped English table on the model thread, waits up to 10 seconds, disposes the model,
 * then checks a plain lookup, a missing key, a formatted argument and singular and plural forms.
 */
using System.Threading;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Localization;
using Xunit;

namespace Gourmania.Tests.Presentation
{
    public class LocalizationTests
    {
        [Fact]
        public void ShippedEnglishTextsTranslateFormatAndChooseThePluralForm()
        {
            var lModel = new MobileModel { DataStorage = new DataStorage(), Language = "en" };
            var lTexts = new LocalizationTable();
            var lLoaded = new ManualResetEventSlim();
            // The event lets the test thread block until the model thread has loaded the table.
            lModel.Run(() =>
            {
                lModel.LoadLocalization(lTexts, null);
                lLoaded.Set();
            });
            Assert.True(lLoaded.Wait(10000));
            lModel.Dispose();

            Assert.Equal("Exit", lTexts.Translate("exit_title"));
            // A key with no entry comes back unchanged.
            Assert.Equal("no_such_key", lTexts.Translate("no_such_key"));
            Assert.Equal("Level 7", lTexts.TranslateFormat("level_name", 7));
            Assert.Equal("1 move", lTexts.TranslatePlural("moves", 1));
            Assert.Equal("5 moves", lTexts.TranslatePlural("moves", 5));
        }
    }
}
