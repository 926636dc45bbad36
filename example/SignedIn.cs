// The login statics as a completed login of the server stand-in's account leaves them (login.cs:204-237, 285-287).
// The screens behind the licence check, which the stand-in always refuses, open directly as Unity's editor opens a
// scene; they are set once, when the run starts on such a scene. `--login code`: as a connection-code login leaves them.
namespace Example
{
    public static partial class Scenes
    {
        public static string loginby;
        static bool signedin;

        static void SignedIn(xyz x)
        {
            if (signedin) return;
            signedin = true;
            login.talsarouserid = xyz.userid = "1";
            login.talsarousername = xyz.username = "teacher";
            login.talsarouseremail = "teacher@school.example";
            login.talsarofullname = "Teacher";
            login.talsarouserstatus = "3";
            login.talsaromainuserstatus = login.lastconnectioncode = "";
            x.CryptString("talsaro", ref login.lastpassword, 98765432);
            if (loginby != "code") return;
            // the code of the pupils screen; the password field is empty when a code signs in
            x.CryptString(login.talsarousername + "§" + login.lastpassword, ref login.lastconnectioncode, 12345);
            x.CryptString("", ref login.lastpassword, 98765432);
            login.talsaromainuserstatus = "3";
            login.talsarouserstatus = "5";
        }
    }
}
