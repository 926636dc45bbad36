// The screens behind the licence check (menu, setup, pupils, groups), opened with the login statics of the server
// stand-in's account, as example/ opens them.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleFileBrowser;
using XenStudio.UI;
using Xunit;

namespace Tests
{
    public class Screens
    {
        static string Code(string text)
        {
            string code = "";
            Run.Find("Main").GetComponent<xyz>().CryptString(text, ref code, 0);
            return code;
        }

        [Fact]
        public void N3_the_menu_shows_the_licence_line_and_keeps_the_device_editor_for_Premium()
        {
            Run run = new Run("menu");
            string shown = run.Do("show Canvas/Licence", "click Canvas/DeviceEditor/Button", "answer En savoir plus sur les versions", "frames 1");
            Assert.Contains("text: Licence accordée à Teacher Edition Standard", shown);
            Assert.Contains("box: Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes [Ok | En savoir plus sur les versions]", shown);
            Assert.Equal("http://product.example?lang=fr", Application.openedurls.Last());
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void N3_after_a_connection_code_login_the_pupil_signs_in_with_the_rights_of_the_group()
        {
            StandIn.Table("pupils", "4*1*grp:ann*pw");
            StandIn.Table("groups", "3*1*grp*maze*1*0");
            Run run = new Run("menu", "--login", "code");
            Assert.Equal(new[] { "Nom d'utilisateur", "Mot de passe" }, EasyMessageBox.open.Single().placeholders);
            Assert.False(Run.Find("Canvas/SceneEditor").activeSelf);
            Assert.False(Run.Find("Canvas/Setup").activeSelf);
            // a wrong password: the dialog comes back
            run.Do("answer OK grp:ann wrong");
            run.Until(() => EasyMessageBox.open.Count == 1);
            run.Do("answer OK grp:ann pw");
            run.Until(() => Run.Find("Canvas/SceneEditor").activeSelf);
            Assert.Equal("4", talsaromainmenu.subuserid);
            Assert.Equal("maze", talsaromainmenu.subuservisiblescenes);
            Assert.False(Run.Find("Canvas/DeviceEditor").activeSelf);
            Assert.Empty(EasyMessageBox.open);
        }

        [Theory]
        [InlineData("password", "click Canvas/Quit")]
        [InlineData("code", "answer Annuler")]   // the pupil dialog's cancel
        public void N3_quit_logs_out_and_goes_back_to_the_login(string by, string quit)
        {
            StandIn.Start();
            Run run = new Run("menu", "--login", by);
            run.Do(quit, "frames 1");
            Assert.Equal("login", SceneManager.GetActiveScene().name);
            Assert.Equal("", xyz.userid);
        }

        [Fact]
        public void N4_share_out_refuses_a_status_that_is_not_Premium()
        {
            Run run = new Run("setup");
            string shown = run.Do("click Canvas/ShareOut", "answer En savoir plus sur les versions", "frames 5");
            Assert.Contains("box: Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes", shown);
            Assert.Equal("http://product-site.example?lang=fr", Application.openedurls.Last());
            Assert.Null(FileBrowser.current);
        }

        [Fact]
        public void N4_behind_the_Premium_gate_share_out_gives_the_code_of_the_chosen_scene()
        {
            StandIn.Table("scenes", "7*1*Maze one*2026-01-05 10:00:00", "8*1*abc*2026-01-05 10:00:00", "9*2*Other*2026-01-05 10:00:00");
            Run run = new Run("setup");
            login.talsarouserstatus = "2";   // as the login of a Premium account leaves it
            run.Do("click Canvas/ShareOut");
            run.Until(() => FileBrowser.current != null);
            Assert.Equal(new[] { "Maze one" }, FileBrowserHelpers.cloudfiles);
            Assert.Equal(1, (int)FileBrowser.current.mode);
            string shown = run.Do("choose Maze one", "answer Envoyer par email");
            Assert.Contains("box: Code de partage : " + Code("7") + " [Envoyer par email | Cancel]", shown);
            Assert.Equal("mailto:?subject=talsaro sharing code (Maze one)&body=" + Code("7"), Application.openedurls.Last());
        }

        [Theory]
        [InlineData("7", "Scène importée", 2)]
        [InlineData("99", "L'import a échoué", 1)]
        public void N4_share_in_imports_the_scene_of_a_code(string scene, string message, int copies)
        {
            StandIn.Table("scenes", "7*1*Maze one*2026-01-05 10:00:00");
            Run run = new Run("setup");
            run.Do("click Canvas/ShareIn", "answer OK " + Code(scene));
            run.Until(() => EasyMessageBox.open.Count > 0);
            Assert.Equal(message, EasyMessageBox.open[0].message);
            Assert.Equal(copies, StandIn.Table("scenes").Count(r => r.Contains("*1*Maze one*")));
        }
    }
}
