using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartScreen
    {
        [Fact]
        public void N8_choosing_english_relabels_the_start_screen()
        {
            Run run = new Run("start");
            // option 1 of the Language list is English, option 4 Catalan
            string shown = run.Do("select Canvas/Language 1", "frames 2", "show Canvas/Title", "show Canvas/Start/Text");
            Assert.Contains("text: For fun, learning and much more...", shown);
            Assert.Contains("text: Click or touch the screen", shown);
            // from Catalan back to English: an empty label stays empty (Catalan lacks some entries' texts)
            Example.Build.Text("Empty", Run.Find("Canvas").transform, "");
            Assert.Contains("text: For fun, learning and much more...", run.Do("select Canvas/Language 4", "frames 1", "select Canvas/Language 1", "frames 1", "show Canvas/Title"));
            Assert.Equal("", Run.Find("Canvas/Empty").GetComponent<UnityEngine.UI.Text>().text);
            // the FPS overlay drew its label each frame without error
            Assert.Contains(GUI.labels, l => l.EndsWith(" fps)"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        /// <summary>
        /// the keys are the French texts, so "fr" returns the key itself
        /// </summary>
        [Theory]
        [InlineData("en", "Cancel")]
        [InlineData("sp", "Cancelar")]
        [InlineData("cl", "Cancel·la")]
        [InlineData("fr", "Annuler")]
        public void N8_translation_of_a_french_key(string lang, string expected)
        {
            language.newlang = lang;
            Assert.Equal(expected, language.gettranslation("Annuler"));
        }

        [Fact]
        public void N8_missing_entries_fall_back_to_english_and_unknown_keys_stay()
        {
            // "cl" lacks this entry, so the English text comes back; a key absent from the table
            // comes back unchanged
            language.newlang = "cl";
            Assert.Equal("Login has failed, please verify your login informations.",
                language.gettranslation("La connexion a échouée, vérifiez svp vos informations de connexion."));
            Assert.Equal("Bonjour tout le monde", language.gettranslation("Bonjour tout le monde"));
            // newlang is static; set back to "fr" for the other tests
            language.newlang = "fr";
        }
    }
}
