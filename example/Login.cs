// Scene 1 "login": name and password or a connection code (login, xyz); the panels of its answers.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void LoginScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            login l = main.AddComponent<login>();
            l.xyz = main.AddComponent<xyz>();
            // after login: its Start sets oldlang to the scene's language (fr), then this one relabels the texts
            main.AddComponent<language>();
            l.name = Build.Input("Name", canvas, "Saisissez votre identifiant...");
            l.name.onValueChanged.AddListener(t => l.usernamechanged());
            l.password = Build.Input("Password", canvas, "Saisissez votre mot de passe...");
            l.password.contentType = InputField.ContentType.Password;
            l.connectioncode = Build.Input("Code", canvas, "ou saisissez un code de connexion...");
            l.loginbutton = Build.Button("Login", canvas, "Connexion", l._login);
            l.signinbutton = Build.Button("Signin", canvas, "Créer un compte");
            l.dropdownquality = Build.Dropdown("Quality", canvas, new[] { "Très basse", "Basse", "Moyenne", "Haute", "Très haute", "Ultra" }, v => l.setquality());
            l.qualityddfr = l.dropdownquality.gameObject;
            l.maxfps = Build.Dropdown("Fps", canvas, new[] { "50", "20", "10", "5", "100", "1000" }, v => l.setquality());
            Build.Button("Fullscreen", canvas, null, l.onfullscreenmode);
            Build.Button("Quit", canvas, null, l.quit);
            l.waitpanel = Panel("Wait", canvas, "Connexion en cours...", "Annuler", l.logincancel);
            l.failedpanel = Panel("Failed", canvas, "La connexion a échouée, vérifiez svp vos informations de connexion.", "OK", l.failedok);
            l.failedpaneltoomuchusers = Panel("TooManyUsers", canvas, "La connexion a échouée, il y a trop d'utilisateurs connectés par rapport à ce qu'autorise la licence.", "OK", l.failedok2);
            l.failedpanellicenseoutofdate = Panel("Licence", canvas, "La connexion a échouée, la licence est périmée.", "OK", l.failedok3);
            Build.Button("Free", l.failedpanellicenseoutofdate.transform, "Demander une licence d'essai gratuite", l.onfreelicenserequest);
            l.loggedpanel = Panel("Logged", canvas, null, null, null);
        }

        // a panel with its message and its button
        static GameObject Panel(string name, Transform parent, string message, string button, UnityEngine.Events.UnityAction click)
        {
            GameObject p = Build.Object(name, parent, typeof(RectTransform), typeof(Image));
            if (message != null) Build.Text("Message", p.transform, message);
            if (button != null) Build.Button("Button", p.transform, button, click);
            return p;
        }
    }
}
