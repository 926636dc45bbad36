/*
 * Links a simulated Codey Rocky robot to Scratch blocks, to Python scripts and to its on-screen
 * controls. Scratch reaches it through interpretor events for block activation, per-cycle
 * progress, value queries and debug text. Python calls arrive in Apply under the flat names
 * registered in ip_addpfunctions, which the keyword table pairs with dotted names such as
 * rocky.drive. Both paths only write shared fields: the LED channels, the motor targets and the
 * display string. FixedUpdate then copies those fields to the values component, the LED renderer
 * and the LED matrix, or reads the manual sliders instead. Start subscribes every handler,
 * is_externwarmup arms the loop and is_externterminate stops it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using KreliStudio;
using PythonSharp.Expressions;
using static iscratch;
using AltSDK;

/// <summary>
/// Implements IFunction so that one instance can be stored under every Python function name and
/// tell the calls apart by the name passed to Apply.
/// </summary>
public class codeyrocky : MonoBehaviour, PythonSharp.Language.IFunction {
    /// <summary>
    /// Host system component on the same GameObject, fetched in Start; its events drive warmup,
    /// terminate, reset, save, load and clone, and its monitoredios flag gates the panel updates in
    /// FixedUpdate.
    /// </summary>
    msystem M;
    public ledmatrix ledmat;
    /// <summary>
    /// Colour and IR sensor; the colour channels are read as 0–255 and valir is returned unchanged
    /// to both Scratch and Python.
    /// </summary>
    public processsensor psensor;
    /// <summary>
    /// Receives lspeed and rspeed, which FixedUpdate fills from leftmotor and rightmotor or from
    /// the manual scrollbars.
    /// </summary>
    public values val;
    /// <summary>
    /// run is true between warmup and terminate and gates all of FixedUpdate; manual picks the
    /// slider-driven branch over the program-driven one.
    /// </summary>
    bool run = false, manual = false;
    public GameObject manualimage, autoimage;
    public GameObject whenrun, anytime;
    interpretor INTER;
    ipython IPY;
    /// <summary>
    /// Text shown on the LED matrix in auto mode. It is set by codey.show, the display block and
    /// the clear paths, and emptied whenever no program is running.
    /// </summary>
    string displaystr;
    /// <summary>
    /// One flag per entry of _imports, in the same order. Index 0 gates every codey call and index
    /// 1 every rocky call in Apply. Warmup resets both to 0, and ip_importloaded sets one to 1.
    /// </summary>
    int[] _importloaded = new int[2];
    string[] _imports = new string[2] { "codey", "rocky" };
    /// <summary>
    /// Block definitions, one per CRLF-separated line. Each line holds '#'-separated fields: kind
    /// (regular or value), a number, a block id, a label whose {V:default} parts are inputs and
    /// {V[a;b]:default} parts are menus, then two further fields. The label is French and goes
    /// through language.gettranslation before use.
    /// </summary>
    string frblockdef = "regular#2#e000000#Afficher {V:hello} jusqu'à fait#803350#ff6699\r\n"
    + "regular#2#e000001#Effacer l'écran#803350#ff6699\r\n"
    + "regular#2#e000002#Mettre l'indicateur {V[rouge;vert;bleu]:rouge} à la valeur de couleur {V:255}#803350#ff6699\r\n"
    + "regular#2#e000003#{V[Avancer;Reculer;Tourner à droite;Tourner à gauche]:Avancer} à la puissance {V:50} %#805020#ff974c\r\n"
    + "regular#2#e000004#Stopper le mouvement#805020#ff974c\r\n"
    + "regular#2#e000005#Roue gauche à la puissance {V:50} % et roue droite à la puissance {V:50} %#805020#ff974c\r\n"
    + "value#2#e000006#intensité lumière réfléchie#706025#e6bf4c\r\n"
    + "value#2#e000007#intensité lumière IR réfléchie#706025#e6bf4c\r\n"
    + "value#2#e000008#valeur de la couleur {V[rouge;verte;bleue]:rouge} détectée#706025#e6bf4c";
    /// <summary>
    /// Category definition in the same '#'-separated form, also translated in
    /// ip_getscratchblocksandcats.
    /// </summary>
    string frcatdef = "Codey Rocky#2#ff6699";
    /// <summary>
    /// Flat list of pairs: a Python snippet followed by its help text. ip_getpwords returns this
    /// list when language.newlang is "fr", so the pair order and the even length must be kept.
    /// </summary>
    string[] pwordsfr = new string[] {
        "codey", "Bibilothèque pour Codey",
        "codey.show(\"Hello\")", "codey.show(<valeur>)\nParamètre: chaîne ou valeur entière à afficher",
        "codey.clear()", "codey.clear()\nEfface l'afficheur",
        "codey.setred(255)", "codey.setred(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur rouge de la led de l'afficheur",
        "codey.setgreen(255)", "codey.setgreen(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur verte de la led de l'afficheur",
        "codey.setblue(255)", "codey.setblue(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur bleue de la led de l'afficheur",
        "codey.led.show(255,0,0)", "codey.led.show(<valeur rouge>,<valeur vert>,<valeur bleu>)\nParamètres: défini la valeur pour chaque couleur de la led de l'afficheur entre 0 et 255",
        "rocky", "Bibilothèque pour Rocky",
        "rocky.drive(100,-100)", "rocky.drive(<puissance moteur gauche>,<puissance moteur droit>)\nParamètres: défini la puissance pour chacun des 2 moteurs entre -100 et 100",
        "rocky.color_ir_sensor.get_reflected_light()", "rocky.color_ir_sensor.get_reflected_light()\nRetourne la lumière réfléchie entre 0 et 100",
        "rocky.color_ir_sensor.get_reflected_infrared()", "rocky.color_ir_sensor.get_reflected_infrared()\nRetourne la lumière infrarouge réfléchie entre 0 et 100",
        "rocky.color_ir_sensor.get_red()", "rocky.color_ir_sensor.get_red()\nRetourne la valeur de la composante rouge de lumière réfléchie entre 0 et 100",
        "rocky.color_ir_sensor.get_green()", "rocky.color_ir_sensor.get_green()\nRetourne la valeur de la composante verte de lumière réfléchie entre 0 et 100",
        "rocky.color_ir_sensor.get_blue()", "rocky.color_ir_sensor.get_blue()\nRetourne la valeur de la composante bleue de lumière réfléchie entre 0 et 100"
    };
    /// <summary>
    /// English counterpart of pwordsfr, returned for any language other than "fr"; entries are kept
    /// in the same pair layout.
    /// </summary>
    string[] pwordsen = new string[] {
        "codey", "Library for Codey",
        "codey.show(\"Hello\")", "codey.show(<value>)\nArgument: string or integer to display",
        "codey.clear()", "codey.clear()\nClear display",
        "codey.setred(255)", "codey.setred(<value between 0 and 255>)\nArgument: set the red value for display led",
        "codey.setgreen(255)", "codey.setgreen(<value between 0 and 255>)\nArgument: set the green value for display led",
        "codey.setblue(255)", "codey.setblue(<value between 0 and 255>)\nArgument: set the blue value for display led",
        "codey.led.show(255,0,0)", "codey.led.show(<red value>,<freen value>,<blue value>)\nArguments: set the value for each color of the display led between 0 and 255",
        "rocky", "Library for Rocky",
        "rocky.drive(100,-100)", "rocky.drive(<left motor power>,<right motor power>)\nArguments: set the power for each motor between -100 and 100",
        "rocky.color_ir_sensor.get_reflected_light()", "rocky.color_ir_sensor.get_reflected_light()\nReturn reflected light between 0 and 100",
        "rocky.color_ir_sensor.get_reflected_infrared()", "rocky.color_ir_sensor.get_reflected_infrared()\nReturn reflected infrared light between 0 and 100",
        "rocky.color_ir_sensor.get_red()", "rocky.color_ir_sensor.get_red()\nReturn red component of the reflected light between 0 and 100",
        "rocky.color_ir_sensor.get_green()", "rocky.color_ir_sensor.get_green()\nReturn green component of the reflected light between 0 and 100",
        "rocky.color_ir_sensor.get_blue()", "rocky.color_ir_sensor.get_blue()\nReturn blue component of the reflected light between 0 and 100"
        };
    /// <summary>
    /// Starter script handed to ipython for a new French program; its import lines are what cause
    /// both modules to be marked loaded.
    /// </summary>
    string startpythonfr = "#Script Python associé au robot Codey Rocky\n"
    + "\n# codey.show(<valeur>)"
    + "\n# codey.clear()"
    + "\n# codey.setred(<valeur>)"
    + "\n# codey.setgreen(<valeur>)"
    + "\n# codey.setblue(<valeur>)"
    + "\n# codey.led.show(<red value>,<freen value>,<blue value>)"
    + "\n# rocky.drive(<valeur>,<valeur>)"
    + "\n# rocky.color_ir_sensor.get_reflected_light()"
    + "\n# rocky.color_ir_sensor.get_reflected_infrared()"
    + "\n# rocky.color_ir_sensor.get_red()"
    + "\n# rocky.color_ir_sensor.get_green()"
    + "\n# rocky.color_ir_sensor.get_blue()"
    + "\n"
    + "\n"
    + "\nimport codey"
    + "\nimport rocky"
    + "\n"
    + "\n";
    /// <summary>
    /// English starter script returned by ip_getstartprog for any language other than "fr".
    /// </summary>
    string startpythonen = "#Python script for the Codey Rocky robot\n"
    + "\n# codey.show(<value>)"
    + "\n# codey.clear()"
    + "\n# codey.setred(<value>)"
    + "\n# codey.setgreen(<value>)"
    + "\n# codey.setblue(<value>)"
    + "\n# codey.led.show(<red value>,<freen value>,<blue value>)"
    + "\n# rocky.drive(<valeur>,<valeur>)"
    + "\n# rocky.color_ir_sensor.get_reflected_light()"
    + "\n# rocky.color_ir_sensor.get_reflected_infrared()"
    + "\n# rocky.color_ir_sensor.get_red()"
    + "\n# rocky.color_ir_sensor.get_green()"
    + "\n# rocky.color_ir_sensor.get_blue()"
    + "\n"
    + "\n"
    + "\nimport codey"
    + "\nimport rocky"
    + "\n"
    + "\n";
    /// <summary>
    /// Runs one Python call. name is one of the flat names registered in ip_addpfunctions. Each
    /// branch checks that its module was imported, then that the argument count is exact and that
    /// no named arguments are passed, throwing a Python TypeError otherwise. Only the sensor
    /// readers return a value. Every setter falls through the remaining name checks and returns
    /// null, and an unknown name also returns null.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, PythonSharp.Language.IContext context, IList<object> arguments, IDictionary<string, object> namedArguments) {
        float f = 0;
        if (name == "rocky_color_ir_sensor_get_reflected_light") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.color_ir_sensor.get_reflected_light expect no argument");
            }
            // Averages the three 0–255 channels with integer division before scaling to 0–100. For
            // example r=255, g=0, b=0 gives 85, then 8500/255 = 33.
            uint v = (psensor.valcolr + psensor.valcolg + psensor.valcolb) / 3;
            v = v * 100 / 255;
            return v;
        }
        if (name == "rocky_color_ir_sensor_get_reflected_infrared") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.color_ir_sensor.get_reflected_infrared expect no argument");
            }
            return psensor.valir;
        }
        if (name == "rocky_color_ir_sensor_get_red") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.color_ir_sensor.get_red expect no argument");
            }
            // Scales the raw 0–255 channel to 0–100 with integer division: 200 gives 20000/255 =
            // 78.
            uint v = psensor.valcolr;
            v = v * 100 / 255;
            return v;
        }

        if (name == "rocky_color_ir_sensor_get_green") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.color_ir_sensor.get_green expect no argument");
            }
            uint v = psensor.valcolg;
            v = v * 100 / 255;
            return v;
        }

        if (name == "rocky_color_ir_sensor_get_blue") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.color_ir_sensor.get_blue expect no argument");
            }
            uint v = psensor.valcolb;
            v = v * 100 / 255;
            return v;
        }

        if (name == "rocky_drive") {
            if (_importloaded[1] == 0) throw new PythonSharp.Exceptions.TypeError("no rocky module imported");
            if ((arguments == null || arguments.Count != 2) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("rocky.drive expect 2 argument");
            }

            int mg = 0;
            // Each argument is turned to text and parsed as a float, so ints, floats and numeric
            // strings are all accepted. The value is then truncated toward zero and clamped to
            // ±100.
            if (!float.TryParse(arguments[0].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("rocky.drive expect 2 numeric arguments");
            mg = (int)f;
            if (mg < -100) mg = -100;
            if (mg > 100) mg = 100;

            int md = 0;
            if (!float.TryParse(arguments[1].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("rocky.drive expect 2 numeric arguments");
            md = (int)f;
            if (md < -100) md = -100;
            if (md > 100) md = 100;

            // Stores motor targets as power times 10, giving −1000 to 1000. For example
            // drive(55.7, -150) gives leftmotor 550 and rightmotor −1000.
            leftmotor = 10 * mg;
            rightmotor = 10 * md;
        }

        if (name == "codey_led_show") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments == null || arguments.Count != 3) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.led.show expect 3 arguments");
            }

            int r = 0;
            // Each channel is parsed, truncated and clamped to 0–255, then stored before the next
            // one is parsed. If a later argument fails, the earlier channels have already changed.
            if (!float.TryParse(arguments[0].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.led.show expect 3 numeric arguments");
            r = (int)f;
            if (r < 0) r = 0;
            if (r > 255) r = 255;
            ledr = r;

            int g = 0;
            if (!float.TryParse(arguments[1].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.led.show expect 3 numeric arguments");
            g = (int)f;
            if (g < 0) g = 0;
            if (g > 255) g = 255;
            ledg = g;

            int b = 0;
            if (!float.TryParse(arguments[2].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.led.show expect 3 numeric arguments");
            b = (int)f;
            if (b < 0) b = 0;
            if (b > 255) b = 255;
            ledb = b;
        }

        if (name == "codey_setred") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments == null || arguments.Count != 1) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.setred expect 1 argument");
            }

            // Same parse, truncate and clamp to 0–255 as codey.led.show, but for one channel; the
            // colour reaches the LED on the next FixedUpdate.
            int t = 0;
            if (!float.TryParse(arguments[0].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.setred expect 1 numeric argument");
            t = (int)f;
            if (t < 0) t = 0;
            if (t > 255) t = 255;
            ledr = t;
        }

        if (name == "codey_setgreen") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments == null || arguments.Count != 1) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.setgreen expect 1 argument");
            }

            int t = 0;
            if (!float.TryParse(arguments[0].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.setgreen expect 1 numeric argument");
            t = (int)f;
            if (t < 0) t = 0;
            if (t > 255) t = 255;
            ledg = t;
        }

        if (name == "codey_setblue") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments == null || arguments.Count != 1) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.setblue expect 1 argument");
            }

            int t = 0;
            if (!float.TryParse(arguments[0].ToString(), out f)) throw new PythonSharp.Exceptions.TypeError("codey.setblue expect 1 numeric argument");
            t = (int)f;
            if (t < 0) t = 0;
            if (t > 255) t = 255;
            ledb = t;
        }

        if (name == "codey_clear") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.clear expect no argument");
            }

            // Clearing also drops the display wait flag to 0, so a display block that is being
            // held can advance on its next cycle.
            displaystr = "";
            waitdisplaystrdone = 0;
        }

        if (name == "codey_show") {
            if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no codey module imported");
            if ((arguments == null || arguments.Count != 1) || (namedArguments != null && namedArguments.Count != 0)) {
                throw new PythonSharp.Exceptions.TypeError("codey.show expect 1 argument");
            }

            // Any value is shown through ToString. The int branch gives the same text as the
            // general one.
            if (arguments[0].GetType() == typeof(int)) {
                displaystr = ((int)arguments[0]).ToString();
            } else {
                displaystr = arguments[0].ToString();
            }
            // Unlike the Scratch display block, which sets the flag to 1 for strings of three or
            // more characters, a Python show always leaves the flag at 0.
            waitdisplaystrdone = 0;
        }

        return null;
    }
    /// <summary>
    /// Python machine passed in by ipython; kept so the registered names stay bound to this
    /// instance.
    /// </summary>
    PythonSharp.Machine machine;
    /// <summary>
    /// Binds each flat function name to this object in the machine's environment, so a call under
    /// any of them is routed to Apply with that name. The set must match the n fields of keywords
    /// and the name tests in Apply.
    /// </summary>
    void ip_addpfunctions(ref PythonSharp.Machine _machine) {
        machine = _machine;
        machine.environment.SetValue("codey_show", this);
        machine.environment.SetValue("codey_clear", this);
        machine.environment.SetValue("codey_setred", this);
        machine.environment.SetValue("codey_setgreen", this);
        machine.environment.SetValue("codey_setblue", this);
        machine.environment.SetValue("codey_led_show", this);
        machine.environment.SetValue("rocky_drive", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_reflected_light", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_reflected_infrared", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_red", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_green", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_blue", this);
    }
    /// <summary>
    /// Pairs each dotted Python name (o) with the flat name (n) that is registered in the
    /// environment and tested in Apply; ipython obtains this table through ip_getrkeywords.
    /// </summary>
    public static ipython.keyword[] keywords = new ipython.keyword[] {
            new ipython.keyword() { o = "codey.show", n = "codey_show" },
            new ipython.keyword() { o = "codey.clear", n = "codey_clear" },
            new ipython.keyword() { o = "codey.setred", n = "codey_setred" },
            new ipython.keyword() { o = "codey.setgreen", n = "codey_setgreen" },
            new ipython.keyword() { o = "codey.setblue", n = "codey_setblue" },
            new ipython.keyword() { o = "codey.led.show", n = "codey_led_show" },
            new ipython.keyword() { o = "rocky.drive", n = "rocky_drive" },
            new ipython.keyword() { o = "rocky.color_ir_sensor.get_reflected_light", n = "rocky_color_ir_sensor_get_reflected_light" },
            new ipython.keyword() { o = "rocky.color_ir_sensor.get_reflected_infrared", n = "rocky_color_ir_sensor_get_reflected_infrared" },
            new ipython.keyword() { o = "rocky.color_ir_sensor.get_red", n = "rocky_color_ir_sensor_get_red" },
            new ipython.keyword() { o = "rocky.color_ir_sensor.get_green", n = "rocky_color_ir_sensor_get_green" },
            new ipython.keyword() { o = "rocky.color_ir_sensor.get_blue", n = "rocky_color_ir_sensor_get_blue" }
        };
    void ip_getrkeywords( ref ipython.keyword[] rkeywords) {
        rkeywords = keywords;
    }

    void ip_getimports(ref string[] imports) {
        imports = _imports;
    }

    /// <summary>
    /// pos indexes _importloaded, so it must be 0 for codey or 1 for rocky, matching the order of
    /// _imports; any other value throws IndexOutOfRangeException.
    /// </summary>
    void ip_importloaded(int pos) {
        _importloaded[pos] = 1;
    }

    void ip_getpwords(ref string[] pwords) {
        if (language.newlang == "fr") {
            pwords = pwordsfr;
        } else {
            pwords = pwordsen;
        }
    }

    void ip_getstartprog(ref string startprog) {
        if (language.newlang == "fr") {
            startprog = startpythonfr;
        } else {
            startprog = startpythonen;
        }
    }

    /// <summary>
    /// Hands control to the UI: the motor scrollbars, LED sliders and matrix text field become
    /// editable, and FixedUpdate reads them instead of the program fields.
    /// </summary>
    public void setmanual() {
        manual = true;
        autoimage.SetActive(false);
        manualimage.SetActive(true);
        sclm.enabled = true;
        scrm.enabled = true;
        sledr.enabled = true;
        sledg.enabled = true;
        sledb.enabled = true;
        matrixtext.enabled = true;
    }
    /// <summary>
    /// Returns control to the program: the same controls are disabled and FixedUpdate only writes
    /// the program state back into them.
    /// </summary>
    public void setauto() {
        manual = false;
        autoimage.SetActive(true);
        manualimage.SetActive(false);
        sclm.enabled = false;
        scrm.enabled = false;
        sledr.enabled = false;
        sledg.enabled = false;
        sledb.enabled = false;
        matrixtext.enabled = false;
    }
    /// <summary>
    /// Prepares a run. It forgets imports so each script must import again, blanks the display and
    /// matrix, stops the motors and switches to auto. It shows the when-run panel, and the anytime
    /// panel only outside player mode. run is set last, so FixedUpdate starts only once this state
    /// is reset.
    /// </summary>
    void is_externwarmup() {
        for (int i=0;i<_importloaded.Length;i++) {
            _importloaded[i] = 0;
        }

        displaystr = "";
        ledmat.settext("");
        rightmotor = 0;
        leftmotor = 0;
        setauto();

        whenrun.SetActive(true);
        if (talsaromain.playermode==false) {
            anytime.SetActive(true);
        } else {
            anytime.SetActive(false);
        }
        run = true;
    }
    /// <summary>
    /// Stops FixedUpdate processing and hides the mode images and when-run panel. The LED, motor
    /// and display fields keep their last values until the next warmup.
    /// </summary>
    void is_externterminate() {
        run = false;
        autoimage.SetActive(false);
        manualimage.SetActive(false);
        whenrun.SetActive(false);
    }

    /// <summary>
    /// Supplies the category and block definitions translated into the current language.
    /// </summary>
    void ip_getscratchblocksandcats(ref string cats, ref string blks) {
        cats = language.gettranslation(this.frcatdef);
        blks = language.gettranslation(this.frblockdef);
    }

    /// <summary>
    /// Builds the debug text for a value block. Visible light is the same 0–100 average as
    /// get_reflected_light, IR is the raw value, and the colour case gives the raw 0–255 channel
    /// picked by menu value pccvalues[1]. An unknown id or menu value leaves result unchanged.
    /// </summary>
    void is_debuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result) {
        switch (id) {
            case 234881030://intensity visible light
                uint x = (psensor.valcolr + psensor.valcolg + psensor.valcolb) / 3;
                x = x * 100 / 255;
                result = x.ToString();
                break;
            case 234881031://intensity IR light
                result = psensor.valir.ToString();
                break;
            case 234881032://intensity color red, green, blue
                // pos is the index of the block in piS; menu values 0, 1 and 2 select the red,
                // green and blue channel.
                switch (piS[(int)pos].pccvalues[1]) {
                    case 0://red
                        result = psensor.valcolr.ToString();
                        break;
                    case 1://green
                        result = psensor.valcolg.ToString();
                        break;
                    case 2://blue
                        result = psensor.valcolb.ToString();
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Answers a Scratch value block with a number in v. The colour block returns the raw 0–255
    /// channel, unlike the 0–100 Python getters. An unknown menu value gives 0, while an unknown id
    /// leaves v unchanged.
    /// </summary>
    void is_externvalue(uint id, ref _iS piS, ref double v, uint pos, uint poscvalue) {
        switch (id) {
            case 234881030://intensity visible light
                // The arithmetic is done on the unsigned channels with integer division before
                // conversion to double, so v matches get_reflected_light exactly, with no
                // fraction.
                v = (psensor.valcolr + psensor.valcolg + psensor.valcolb) / 3 * 100 / 255;
                break;
            case 234881031://intensity IR light
                v = psensor.valir;
                break;
            case 234881032://intensity color red, green, blue
                switch (piS._iSis[(int)pos].pccvalues[1]) {
                    case 0://red
                        v = psensor.valcolr;
                        break;
                    case 1://green
                        v = psensor.valcolg;
                        break;
                    case 2://blue
                        v = psensor.valcolb;
                        break;
                    default:
                        v = 0;
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// LED channels hold 0–255. Motor targets hold power times 10, from −1000 to 1000, and are
    /// copied into val by FixedUpdate in auto mode.
    /// </summary>
    int ledr = 0, ledb = 0, ledg = 0, rightmotor = 0, leftmotor = 0;
    /// <summary>
    /// Runs once when a block becomes active and only updates the shared fields; advancing to the
    /// next block is left to is_externcycle. computevalue and computestrvalue read the block at
    /// index tobeactivated, with the last argument choosing which of its inputs.
    /// </summary>
    void is_externcycleonactivation(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count) {
        switch (id) {
            case 234881024://display
                // Strings of three or more characters set the wait flag to 1, which holds
                // is_externcycle on this block until the flag is set back to 0. Shorter strings
                // let it advance on the next cycle.
                displaystr = INTER.computestrvalue(ref piS, (uint)tobeactivated, 1);
                if (displaystr.Length >= 3) {
                    waitdisplaystrdone = 1;
                } else {
                    waitdisplaystrdone = 0;
                }
                break;
            case 234881025://clear display
                displaystr = "";
                waitdisplaystrdone = 0;
                break;
            case 234881026://led set
                // The value is clamped to 0–255 before truncation, and menu value pccvalues[1]
                // picks the channel. An unknown menu value changes nothing.
                double v_led = INTER.computevalue(ref piS, (uint)tobeactivated, 3);
                if (v_led < 0) v_led = 0;
                if (v_led > 255) v_led = 255;
                switch (piS._iSis[tobeactivated].pccvalues[1]) {
                    case 0://red
                        ledr = (int)v_led;
                        break;
                    case 1://green
                        ledg = (int)v_led;
                        break;
                    case 2://blue
                        ledb = (int)v_led;
                        break;
                    default:
                        break;
                }
                break;
            case 234881027://drive
                // Power is clamped to ±100, truncated and scaled by 10. Menu value pccvalues[0]
                // picks the sign per wheel: turning right at 50 gives left 500 and right −500,
                // spinning in place.
                double v_dir = INTER.computevalue(ref piS, (uint)tobeactivated, 2);
                if (v_dir < -100) v_dir = -100;
                if (v_dir > 100) v_dir = 100;
                switch (piS._iSis[tobeactivated].pccvalues[0]) {
                    case 0://forward
                        rightmotor = 10 * (int)v_dir;
                        leftmotor = 10 * (int)v_dir;
                        break;
                    case 1://backward
                        rightmotor = 10 * (int)-v_dir;
                        leftmotor = 10 * (int)-v_dir;
                        break;
                    case 2://right
                        rightmotor = 10 * (int)-v_dir;
                        leftmotor = 10 * (int)v_dir;
                        break;
                    case 3://left
                        rightmotor = 10 * (int)v_dir;
                        leftmotor = 10 * (int)-v_dir;
                        break;
                    default:
                        break;
                }
                break;
            case 234881028://stop
                rightmotor = 0;
                leftmotor = 0;
                break;
            case 234881029://drive direct
                // Inputs 1 and 3 of the block are the left and right powers. Each is clamped to
                // ±100 separately and then scaled by 10.
                double v_left = INTER.computevalue(ref piS, (uint)tobeactivated, 1);
                double v_right = INTER.computevalue(ref piS, (uint)tobeactivated, 3);
                if (v_right < -100) v_right = -100;
                if (v_right > 100) v_right = 100;
                if (v_left < -100) v_left = -100;
                if (v_left > 100) v_left = 100;
                leftmotor = 10 * (int)v_left;
                rightmotor = 10 * (int)v_right;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Called on later cycles of an active block to decide when it is done. The display block waits
    /// while waitdisplaystrdone is nonzero and, once it reads 0, sets the flag back to 1 before
    /// finishing. The other blocks finish on their first cycle. Finishing moves tobeactivated to
    /// next when one exists and resets the block's stat through setstat.
    /// </summary>
    void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count) {
        switch (id) {
            case 234881024://display
                if (waitdisplaystrdone == 0) {
                    waitdisplaystrdone = 1;
                    if (next != -1) {
                        tobeactivated = next;
                    }
                    // The element is copied out, its stat changed through setstat and the copy
                    // stored back, so the change lands in the array even if _iSi is a value type.
                    _iSi v = piS._iSis[count];
                    INTER.setstat(ref v.stat, 0);
                    piS._iSis[count] = v;
                }
                break;
            case 234881025://clear display
            case 234881026://led set
            case 234881027://drive
            case 234881028://stop
            case 234881029://drive direct
                if (next != -1) {
                    tobeactivated = next;
                }
                _iSi v1 = piS._iSis[count];
                INTER.setstat(ref v1.stat, 0);
                piS._iSis[count] = v1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Tracks whether a program is executing. When false in auto mode, FixedUpdate zeroes the LED,
    /// display and motors every step.
    /// </summary>
    bool progrunning;
    public void ip_externprogmodechanged(bool running) {
        progrunning = running;
    }

    /// <summary>
    /// Writes the value 4 and then the radial sensor-rotation slider value into the save buffer;
    /// always reports success.
    /// </summary>
    public bool save(ref byte[] buff) {
        talsaromain.push(ref buff, 4);
        talsaromain.push(ref buff, this.radialsliderrotatesensors.Value);
        return true;
    }
    /// <summary>
    /// Reads one float at pos into the sensor-rotation slider, returning false without touching the
    /// slider if the buffer cannot supply it.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos) {
        float v = 0;
        if (talsaromain.pop(ref buff, ref pos, ref v) == false) return false;
        radialsliderrotatesensors.Value = v;
        return true;
    }
    /// <summary>
    /// Copies the sensor-rotation setting from another system, which must carry a codeyrocky
    /// component or GetComponent returns null and the access throws.
    /// </summary>
    public void clone(msystem m) {
        radialsliderrotatesensors.Value = m.gameObject.GetComponent<codeyrocky>().radialsliderrotatesensors.Value;
        uidirty = true;
    }
    bool uidirty;
    /// <summary>
    /// Wires this component into its siblings. Each subscription is made only if the matching
    /// component exists, so a missing interpretor or ipython disables that path. The call to
    /// is_externterminate at the end leaves run false and the panels hidden until the first warmup.
    /// </summary>
    void Start () {
        // Render queue 3000 puts the LED material in Unity's transparent range.
        this.led.GetComponent<Renderer>().material.renderQueue = 3000;
        this.uidirty = true;

        IPY = base.gameObject.GetComponent<ipython>();
        INTER = base.gameObject.GetComponent<interpretor>();
        M = base.gameObject.GetComponent<msystem>();
        if (M != null) {
            M.externprogmodechanged += this.ip_externprogmodechanged;
            M.getscratchblockandcats += this.ip_getscratchblocksandcats;
            M.externwarmupeevent += this.is_externwarmup;
            M.externterminateevent += this.is_externterminate;
            M.externreset += this.is_externreset;
            M.externload += this.load;
            M.externsave += this.save;
            M.externclone += this.clone;
        }
        if (INTER != null) {
            INTER.externcycleeventonactivation += this.is_externcycleonactivation;
            INTER.externcycleevent += this.is_externcycle;
            INTER.externvalueevent += this.is_externvalue;
            INTER.externdebuginfosevent += this.is_debuginfos;
        }
        if (IPY != null) {
            IPY.externgetpwords += this.ip_getpwords;
            IPY.externgetstartprog += this.ip_getstartprog;
            IPY.externgetimports += this.ip_getimports;
            IPY.externimportloaded += this.ip_importloaded;
            IPY.externaddpfunctions += this.ip_addpfunctions;
            IPY.externgetrkeywords += this.ip_getrkeywords;
        }
        is_externterminate();
    }
    public void onlink() {
        this.link.SetActive(true);
        this.unlink.SetActive(false);
    }
    public void onunlink() {
        this.link.SetActive(false);
        this.unlink.SetActive(true);
    }
    /// <summary>
    /// While linked, copies the right scrollbar to the left one. The inequality test stops the pair
    /// from bouncing, since setting a value raises the other scrollbar's change callback.
    /// </summary>
    public void onscrmchange() {
        if ((this.link.activeInHierarchy == true) && (this.sclm.value != this.scrm.value))  this.sclm.value = this.scrm.value;
    }
    public void onsclmchange() {
        if ((this.link.activeInHierarchy == true) && (this.sclm.value != this.scrm.value))  this.scrm.value = this.sclm.value;
    }
    public Slider sledr, sledg, sledb;
    public Scrollbar sclm, scrm;
    public Text tlm, trm;
    /// <summary>
    /// Halts the body and all child rigid bodies. GetComponentsInChildren also returns the root's
    /// own Rigidbody, so the root is zeroed a second time.
    /// </summary>
    void is_externreset() {
        Rigidbody rigidBody = base.GetComponent<Rigidbody>();
        if (rigidBody != null) {
            rigidBody.velocity = new Vector3(0f, 0f, 0f);
            rigidBody.angularVelocity = new Vector3(0f, 0f, 0f);
        }
        Rigidbody[] childrenRigidBody = GetComponentsInChildren<Rigidbody>();
        for (int i=0;i<childrenRigidBody.Length;i++) {
            childrenRigidBody[i].velocity = new Vector3(0f, 0f, 0f);
            childrenRigidBody[i].angularVelocity = new Vector3(0f, 0f, 0f);
        }
    }
    public KreliStudio.UIRadialSlider radialsliderrotatesensors;
    /// <summary>
    /// Runs only while run is true. When monitoredios is set it refreshes the sensor panel, then
    /// either reads the manual controls or applies the program state. Both modes rewrite val and
    /// the LED every physics step.
    /// </summary>
    void FixedUpdate() {
        if (uidirty) {
            uidirty = false;
        }
        if (run == true) {
            if (M.monitoredios==true) {
                tlm.text = (val.lspeed / 10).ToString() + "%";
                trm.text = (val.rspeed / 10).ToString() + "%";
                // Gauge value falls as distance grows: 40 minus the distance, so 10 cm reads 30.
                sir.value = 40 - psensor.distance;
                tir.text = psensor.valir.ToString() + "/100" + " : " + psensor.distance.ToString("0.00") + " cm";
                sr.value = psensor.valcolr;
                tr.text = psensor.valcolr.ToString() + "/255";
                sg.value = psensor.valcolg;
                tg.text = psensor.valcolg.ToString() + "/255";
                sb.value = psensor.valcolb;
                tb.text = psensor.valcolb.ToString() + "/255";
                // Light gauge averages the three channels after scaling each to 0–100, in floats;
                // for example 255, 0, 0 gives 100/3, about 33.3.
                sl.value = ((sr.value * 100 / 255) + (sg.value * 100 / 255) + (sb.value * 100 / 255)) / 3;
                tl.text = sl.value.ToString() + "/100";
            }
            if (manual == true) {
                if (M.monitoredios == true) {
                    // Maps scrollbar position 0–1 to motor units: (value − 0.5) × 200 gives ±100
                    // %, then ×10. For example 0.75 gives 500.
                    val.lspeed = (int)(10 * ((sclm.value - 0.5f) * 200));
                    val.rspeed = (int)(10 * ((scrm.value - 0.5f) * 200));
                    // Slider values are used directly as 0–1 colour components. Manual changes
                    // only take effect while monitoredios is true.
                    Color newcolor = new Color(sledr.value, sledg.value, sledb.value);
                    led.LineColor = newcolor;
                    led.GetComponent<Renderer>().material.color = newcolor;
                    led.gameObject.SetActive(true);

                    if (ledmat.curstring != matrixtext.text) {
                        ledmat.settext(matrixtext.text);
                    }
                }
            } else {
                if (progrunning == false) {
                    ledr = 0;
                    ledg = 0;
                    ledb = 0;
                    displaystr = "";

                    rightmotor = 0;
                    leftmotor = 0;
                }

                val.lspeed = leftmotor;
                val.rspeed = rightmotor;
                // Converts the 0–255 channels to the 0–1 range Unity colours use.
                Color newcolor2 = new Color(ledr / 255.0f, ledg / 255.0f, ledb / 255.0f);
                led.LineColor = newcolor2;
                led.GetComponent<Renderer>().material.color = newcolor2;
                led.gameObject.SetActive(true);

                // The matrix is reset only when the text changes, which avoids calling settext
                // every physics step.
                if (ledmat.curstring != displaystr) {
                    ledmat.settext(displaystr);
                }

                if (M.monitoredios == true) {
                    // Inverse of the manual mapping: 0.5 + motor/2000, so −1000, 0 and 1000 land
                    // at 0, 0.5 and 1. The scrollbars are enabled only for the assignment and then
                    // disabled again, as setauto leaves them.
                    sclm.enabled = true; sclm.value = (1-(0.5f - (float)leftmotor / 2000)); sclm.enabled = false;
                    scrm.enabled = true; scrm.value = (1-(0.5f - (float)rightmotor / 2000)); scrm.enabled = false;

                    sledr.value = led.LineColor.r;
                    sledg.value = led.LineColor.g;
                    sledb.value = led.LineColor.b;
                    matrixtext.text = displaystr;
                }
            }
        }
    }
    void Update() {
    }
    public InputField matrixtext;
    public Slider sir, sl, sr, sg, sb;
    public Text tir, tl, tr, tg, tb;
    public GameObject link;
    public GameObject unlink;
    public VolumetricLines.VolumetricLineBehavior led;
    /// <summary>
    /// Display wait flag shared by the display, clear and Python show paths: nonzero keeps a
    /// display block active, and 0 lets is_externcycle finish it.
    /// </summary>
    public int waitdisplaystrdone = 1;
}
