// The screens behind the licence check (menu, setup, pupils, groups), opened with the login statics of the server
// stand-in's account, as example/ opens them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleFileBrowser;
using XenStudio.UI;
using Xunit;

namespace Tests
{
    public class Screens
    {
        /// <summary>
        /// The expected share code comes from the program's own CryptString.
        /// </summary>
        static string Code(string text)
        {
            string code = "";
            Run.Find("Main").GetComponent<xyz>().CryptString(text, ref code, 0);
            return code;
        }

        // runs frames until the table is filled again, after the box of the server's answer when one is awaited
        static void Filled(Run run, bool box = false)
        {
            // With box set, it also waits for the box that reports the server's answer.
            run.Until(() => (!box || EasyMessageBox.open.Count > 0) && !Run.Find("Canvas/Loading").activeSelf && !Run.Find("Canvas/Importing").activeSelf);
        }

        // the table's rows but the last (the new one) as the user sees them: the shown cells, not the buttons
        static string[] Rows()
        {
            Transform rows = Run.Find("Canvas/Rows").transform;
            // A shown cell with no Toggle must carry an InputField, or reading .text throws.
            string cell(Transform c) => c.GetComponent<Toggle>() ? (c.GetComponent<Toggle>().isOn ? "on" : "off") : c.GetComponent<InputField>().text;
            // The last row is left out, so the table must hold at least that one; with no rows the
            // count is -1 and Enumerable.Range throws.
            return Enumerable.Range(0, rows.childCount - 1).Select(rows.GetChild)
                .Select(r => string.Join(" | ", Enumerable.Range(0, r.childCount).Select(r.GetChild).Where(c => c.gameObject.activeSelf && !c.GetComponent<buts>()).Select(cell)))
                .Where(r => r.Length > 0).ToArray();
        }

        // the list request of BODY meeting no server (a closed port): no rows, and the loading overlay goes
        static void NoServer(Run run, params string[] body)
        {
            string server = Environment.GetEnvironmentVariable("PROGRAM_SERVER");
            // Port 0 lets the system pick a free port; stopping the listener at once leaves
            // nothing listening there, so the request is refused.
            System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            Environment.SetEnvironmentVariable("PROGRAM_SERVER", "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port);
            // The finally restores the variable even when an assert fails, so later tests still
            // reach the server.
            try { run.Do(body); Filled(run); }
            finally { Environment.SetEnvironmentVariable("PROGRAM_SERVER", server); }
            // Not even the new row is built when the list fails.
            Assert.Equal(0, Run.Find("Canvas/Rows").transform.childCount);
            Assert.Empty(PlayerLoop.exceptions);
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
            StandIn.Write("pupils", "4*1*grp:ann*pw");
            StandIn.Write("groups", "3*1*grp*maze*1*0");
            Run run = new Run("menu", "--login", "code");
            Assert.Equal(new[] { "Nom d'utilisateur", "Mot de passe" }, EasyMessageBox.open.Single().placeholders);
            Assert.False(Run.Find("Canvas/SceneEditor").activeSelf);
            Assert.False(Run.Find("Canvas/Setup").activeSelf);
            // a wrong password: the dialog comes back
            run.Do("answer OK grp:ann wrong");
            // After a wrong password the box closes and the login dialog opens again.
            run.Until(() => EasyMessageBox.open.Count == 1);
            run.Do("answer OK grp:ann pw");
            run.Until(() => Run.Find("Canvas/SceneEditor").activeSelf);
            // The pupil's id comes from the pupils record and the visible scenes from the group
            // record.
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
            StandIn.Write("scenes", "7*1*Maze one*2026-01-05 10:00:00", "8*1*abc*2026-01-05 10:00:00", "9*2*Other*2026-01-05 10:00:00");
            Run run = new Run("setup");
            // Set by hand after the scene has loaded, so the check reads the Premium status.
            login.talsarouserstatus = "2";   // as the login of a Premium account leaves it
            run.Do("click Canvas/ShareOut");
            run.Until(() => FileBrowser.current != null);
            Assert.Equal(new[] { "Maze one" }, FileBrowserHelpers.cloudfiles);
            Assert.Equal(1, (int)FileBrowser.current.mode);
            string shown = run.Do("choose Maze one", "answer Envoyer par email");
            Assert.Contains("box: Code de partage : " + Code("7") + " [Envoyer par email | Cancel]", shown);
            // The subject is URL-encoded: a space is %20 and the parentheses are %28 and %29.
            Assert.Equal("mailto:?subject=talsaro%20sharing%20code%20%28Maze%20one%29&body=" + Code("7"), Application.openedurls.Last());
        }

        [Theory]
        [InlineData("7", "Scène importée", 2)]
        [InlineData("99", "L'import a échoué", 1)]
        public void N4_share_in_imports_the_scene_of_a_code(string scene, string message, int copies)
        {
            StandIn.Write("scenes", "7*1*Maze one*2026-01-05 10:00:00");
            Run run = new Run("setup");
            run.Do("click Canvas/ShareIn", "answer OK " + Code(scene));
            run.Until(() => EasyMessageBox.open.Count > 0);
            Assert.Equal(message, EasyMessageBox.open[0].message);
            Assert.Equal(copies, StandIn.Read("scenes").Count(r => r.Contains("*1*Maze one*")));
        }
    
        [Fact]
        public void N5_the_pupils_table_lists_the_pupils_with_their_challenge_progress_and_filters_them()
        {
            // The second field is the account; the rows of account 9 are never listed.
            StandIn.Write("pupils", "2*1*ann*pw1", "3*1*bob*pw2", "4*9*zoe*pw9");
            StandIn.Write("progress", "2*7*Maze one*2026-01-05 10:00:00*3*2");
            Run run = new Run("pupils");
            Filled(run);
            // Progress rows follow their pupil, and the date is shown day first: 2026-01-05
            // becomes 05/01/2026.
            Assert.Equal(new[] { "ann | pw1", "Maze one | 05/01/2026 10:00:00 | 3 | 2", "bob | pw2" }, Rows());
            run.Do("type Canvas/Filter bo", "click Canvas/Refresh");
            Filled(run);
            Assert.Equal(new[] { "bob | pw2" }, Rows());
            NoServer(run, "click Canvas/Refresh");
        }

        [Fact]
        public void N5_adding_editing_deleting_one_and_deleting_all_change_the_servers_pupils()
        {
            string zoes = "4*7*Maze one*2026-01-05 10:00:00*1*1";
            StandIn.Write("pupils", "2*1*ann*pw1", "4*9*zoe*pw9");
            StandIn.Write("progress", "2*7*Maze one*2026-01-05 10:00:00*3*2", zoes);
            Run run = new Run("pupils");
            Filled(run);
            // Row 2 is the new row, after ann and her progress. Column 0 is the name, 1 the
            // password, and 6 holds the Val and Del buttons.
            run.Do("type Canvas/Rows/2/0 bob", "type Canvas/Rows/2/1 pw2", "click Canvas/Rows/2/6/Val");
            Filled(run, true);
            // The new id 5 is one past the highest id 4, even though 4 belongs to another account.
            Assert.Equal(new[] { "2*1*ann*pw1", "4*9*zoe*pw9", "5*1*bob*pw2" }, StandIn.Read("pupils"));
            // "answer OK" first closes the box that reported the last change.
            run.Do("answer OK", "type Canvas/Rows/0/1 pw3", "click Canvas/Rows/0/6/Val");
            Filled(run, true);
            Assert.Equal(new[] { "2*1*ann*pw3", "4*9*zoe*pw9", "5*1*bob*pw2" }, StandIn.Read("pupils"));
            run.Do("answer OK", "click Canvas/Rows/0/6/Del", "answer Oui");
            Filled(run, true);
            Assert.Equal(new[] { "4*9*zoe*pw9", "5*1*bob*pw2" }, StandIn.Read("pupils"));
            Assert.Equal(new[] { "bob | pw2" }, Rows());
            // a deleted pupil's progress goes with it
            Assert.Equal(new[] { zoes }, StandIn.Read("progress"));
            // Gives bob some progress, so the check below shows delete-all removes it.
            StandIn.Write("progress", zoes, "5*7*Maze one*2026-01-05 10:00:00*1*1");
            run.Do("answer OK", "click Canvas/DeleteAll", "answer Oui");
            Filled(run, true);
            // Delete-all removes only this account's pupils; zoe and her progress stay.
            Assert.Equal(new[] { "4*9*zoe*pw9" }, StandIn.Read("pupils"));
            Assert.Equal(new[] { zoes }, StandIn.Read("progress"));
            Assert.Empty(Rows());
        }

        [Theory]
        [InlineData("ann", "Ce nom existe déjà")]
        [InlineData("a^b", "Echec : *NOK")]   // a name that the server's answers cannot carry
        public void N5_a_refused_pupil_is_not_added_and_the_box_says_why(string name, string message)
        {
            StandIn.Write("pupils", "2*1*ann*pw1");
            StandIn.Write("progress");
            Run run = new Run("pupils");
            Filled(run);
            run.Do("type Canvas/Rows/1/0 " + name, "type Canvas/Rows/1/1 pw2", "click Canvas/Rows/1/6/Val");
            Filled(run, true);
            Assert.Equal(message, EasyMessageBox.open.Single().message);
            Assert.Equal(new[] { "2*1*ann*pw1" }, StandIn.Read("pupils"));
        }

        [Fact]
        public void N5_export_writes_the_pupils_as_a_CSV_and_import_adds_the_pupils_of_one()
        {
            StandIn.Write("pupils", "2*1*ann*pw1");
            StandIn.Write("progress", "2*7*Maze one*2026-01-05 10:00:00*3*2");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            Run run = new Run("pupils");
            Filled(run);
            run.Do("click Canvas/Export", "choose " + file);
            // Export writes name;password, one pupil a line, without progress rows.
            Assert.Equal(new[] { "ann;pw1" }, File.ReadAllLines(file));
            // Import takes quoted fields, ";" or "," as the separator, and a name on its own.
            File.WriteAllLines(file, new[] { "\"bob\";\"pw2\"", "carl,pw3", "dan" });
            run.Do("click Canvas/Import", "choose " + file, "frames 1");
            Filled(run);
            File.Delete(file);
            string[] pupils = StandIn.Read("pupils");
            Assert.Equal(new[] { "2*1*ann*pw1", "3*1*bob*pw2", "4*1*carl*pw3" }, pupils.Take(3));
            // A pupil given no password gets one of 8 digits.
            Assert.Matches(@"^5\*1\*dan\*[0-9]{8}$", pupils[3]);
            Assert.Equal(new[] { "ann", "Maze one", "bob", "carl", "dan" }, Rows().Select(r => r.Split(" | ")[0]));
        }

        [Fact]
        public void N6_the_groups_table_lists_adds_edits_and_deletes_groups()
        {
            // The last two fields are the two toggles: "1*0" is shown as "on | off".
            StandIn.Write("groups", "3*1*grp*maze*1*0", "5*9*other*x*0*0");
            Run run = new Run("groups");
            Filled(run);
            Assert.Equal(new[] { "grp | maze | on | off" }, Rows());
            // Toggle column 3 sets the last field, so the new group ends in "0*1"; its id 6 is one
            // past 5.
            run.Do("type Canvas/Rows/1/0 grpb", "type Canvas/Rows/1/1 maze two", "toggle Canvas/Rows/1/3 on", "click Canvas/Rows/1/4/Val");
            Filled(run, true);
            Assert.Equal(new[] { "3*1*grp*maze*1*0", "5*9*other*x*0*0", "6*1*grpb*maze two*0*1" }, StandIn.Read("groups"));
            // Toggle column 2 is the first of the two flags.
            run.Do("answer OK", "toggle Canvas/Rows/0/2 off", "click Canvas/Rows/0/4/Val");
            Filled(run, true);
            Assert.Equal("3*1*grp*maze*0*0", StandIn.Read("groups")[0]);
            run.Do("answer OK", "click Canvas/Rows/1/4/Del", "answer Oui");
            Filled(run, true);
            Assert.Equal(new[] { "3*1*grp*maze*0*0", "5*9*other*x*0*0" }, StandIn.Read("groups"));
            Assert.Equal(new[] { "grp | maze | off | off" }, Rows());
            NoServer(run, "answer OK", "click Canvas/Refresh");
        }

        [Fact]
        public void N6_import_adds_the_groups_of_a_CSV()
        {
            StandIn.Write("groups", "3*1*grp*maze*1*0");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, new[] { "grpb;maze two", "\"grpc\",maze", "grpd" });
            Run run = new Run("groups");
            Filled(run);
            run.Do("click Canvas/Import", "choose " + file, "frames 1");
            Filled(run);
            File.Delete(file);
            // a line of a name alone: a group with no scene
            Assert.Equal(new[] { "3*1*grp*maze*1*0", "4*1*grpb*maze two*0*0", "5*1*grpc*maze*0*0", "6*1*grpd**0*0" }, StandIn.Read("groups"));
            Assert.Equal(new[] { "grp | maze | on | off", "grpb | maze two | off | off", "grpc | maze | off | off", "grpd |  | off | off" }, Rows());
        }
    }
}
