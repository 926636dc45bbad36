using System;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class language : MonoBehaviour {

	public RawImage helpbutton;
	public InputField passwordIF;
	public Text[] allTexts;
	public TMP_Text[] allTexts2;
	public Text[] allInputField;
	public Texture m_Texturefr;
	public Texture m_Textureen;
	private float deltaTime;

	public static string oldlang="fr";
	public static string newlang="fr";
	public struct langitem{
		public int _i;
		public string fr;
		public string en;
		public string cn;
		public string sp;
		public string cl;
	};

	static public string gettranslation(string s){

		string retour = s;

		if (newlang!="fr") {
			int i = 0;
			for (; i <language.langitems.Length; ++i) {

				if (language.langitems [i].fr==s) {
					switch (language.newlang ) {
					case "en":
						retour = language.langitems [i].en;
						break;
					case "cn":
						retour = language.langitems [i].cn;
						if (string.IsNullOrEmpty(retour))
							retour = language.langitems [i].en;
						break;
					case "sp":
						retour = language.langitems [i].sp;
						if (string.IsNullOrEmpty(retour))
							retour = language.langitems [i].en;
						break;
					case "cl":
						retour = language.langitems [i].cl;
						if (string.IsNullOrEmpty(retour))
							retour = language.langitems [i].en;
						break;
					default:
						break;
					}

					break;
				}
			}

			if (i == language.langitems.Length)
				Debug.LogError(s+" can't be found in translations");
		}

		return retour;

	}

	static bool knownlang(string lang){
		return lang == "fr" || lang == "en" || lang == "cn" || lang == "sp" || lang == "cl";
	}

	static string getfield(langitem item, string lang){
		switch (lang) {
		case "fr":
			return item.fr;
		case "en":
			return item.en;
		case "cn":
			return item.cn;
		case "sp":
			return item.sp;
		case "cl":
			return item.cl;
		default:
			return "";
		}
	}

	public void Start(){

		allTexts = Resources.FindObjectsOfTypeAll<Text>();

		// reports duplicated or unnumbered entries of the table
		for (int a = 0; a < langitems.Length; ++a)
			for (int c = a + 1; c < langitems.Length; ++c)
				if (langitems[a].fr == langitems[c].fr || langitems[a]._i == langitems[c]._i || langitems[a]._i == 0)
					Debug.Log(langitems[a].fr);

		if (oldlang != newlang)
			for (int b = 0; b < allTexts.Length; ++b) {
				string shown = knownlang(oldlang) ? allTexts[b].text : "";
				for (int d = 0; d < langitems.Length; ++d) {
					if (!string.IsNullOrEmpty(shown) && shown == getfield(langitems[d], oldlang)) {
						allTexts[b].text = string.IsNullOrEmpty(getfield(langitems[d], newlang)) ? langitems[d].en : getfield(langitems[d], newlang);
						break;
					}
				}
			}

		allTexts2 = Resources.FindObjectsOfTypeAll<TMP_Text>();

		if (oldlang != newlang)
			for (int b = 0; b < allTexts2.Length; ++b) {
				string shown = knownlang(oldlang) ? allTexts2[b].text : "";
				for (int d = 0; d < langitems.Length; ++d) {
					if (!string.IsNullOrEmpty(shown) && shown == getfield(langitems[d], oldlang)) {
						allTexts2[b].text = string.IsNullOrEmpty(getfield(langitems[d], newlang)) ? langitems[d].en : getfield(langitems[d], newlang);
						break;
					}
				}
			}
	}

	void Update(){
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI(){
		int w = Screen.width;
		int h = Screen.height;
		GUIStyle style = new GUIStyle();
		Rect rect = new Rect(0f, 0f, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 200;
		style.normal.textColor = new Color(1f, 1f, 0f, 1f);
		float msec = deltaTime * 1000f;
		float fps = 1f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}

	public static langitem[] langitems = new langitem[] {
		new langitem(){ _i = 1, fr = "Cliquez ou touchez l'écran" , en = "Click or touch the screen" , cn = "请点击或触摸屏幕", sp = "Haz clic o toca la pantalla", cl = "Fes clic o toca la pantalla" },
		new langitem(){ _i = 2, fr = "Connexion" , en = "Log in", cn = "登录", sp = "Iniciar sesión" , cl = "Iniciar sessió"},
		new langitem(){ _i = 3, fr = "Créer un compte" , en = "Sign in" , cn = "创建账户", sp = "Registrate" , cl = "Registra't"},
		new langitem(){ _i = 4, fr = "ou saisissez un code de connexion...", en = "or Enter a connection code...", cn = "或者输入一个连接代码", sp = "o ingresa un código de conexión ...", cl = "o ingressa un codi de connexió ..."},
		new langitem(){ _i = 5, fr = "Saisissez votre mot de passe..." , en = "Enter your password...", cn = "输入您的密码", sp = "Introduce tu contraseña", cl = "Introdueix la teva contrasenya" },
		new langitem(){ _i = 6, fr = "Saisissez votre identifiant...", en = "Enter your id...", cn = "输入您的账户名称", sp = "Introduce tu ID", cl = "Introdueix el teu ID" },
		new langitem(){ _i = 7, fr = "Qualité d'affichage" , en = "Rendering quality", cn = "渲染质量", sp = "Calidad de renderizado" , cl = "Qualitat de renderitzat"},
		new langitem(){ _i = 8, fr = "La connexion a échouée, vérifiez svp vos informations de connexion." ,
			en = "Login has failed, please verify your login informations.",
			cn = "登录失败，请检查您的登录信息",
			sp = "El inicio de sesión ha fallado, verifica la información de inicio de sesión" },
		new langitem(){ _i = 9, fr = "Annuler" , en = "Cancel" , cn = "取消", sp = "Cancelar" , cl = "Cancel·la"},
		new langitem(){ _i = 10, fr = "Connexion en cours..." , en = "Connecting...", cn = "连接中……", sp = "Conexión en curso", cl = "Connexió en curs" },
		new langitem(){ _i = 11, fr = "Démarrage en cours..." , en = "Starting...", cn = "启动中……", sp = "Iniciando", cl = "Iniciant" },
		new langitem(){ _i = 12, fr = "La connexion a échouée, il y a trop d'utilisateurs connectés par rapport à ce qu'autorise la licence."   ,
			en = "Login has failed, too much users connected for this license"   ,
			cn = "登录失败，使用该账号的用户过多",
			sp = "El inicio de sesión ha fallado, hay demasiados usuarios conectados para esta licencia",
			cl = "L'inici de la sessió ha fallat, hi ha massa usuaris connectats per aquesta llicència"
		},
		new langitem(){ _i = 13, fr = "Pour le plaisir, l'apprentissage et bien plus encore ..."   ,
			en = "For fun, learning and much more..."    ,
			cn = "寓教于乐，其乐无穷……",
			sp = "Para jugar, aprender y mucho más…",
			cl = "Per jugar, aprendre i molt més ..."
		},
		new langitem(){ _i = 14, fr = "Masse en kg (0=objet fixe)"   ,
			en = "Mass in kg (0=fixed object)"    ,
			cn = "质量（kg）（0 = 固定对象）",
			sp = "Masa en kg (0 = objeto fijo)",
			cl = "Massa en kg (0 = objecte fix)"
		},
		new langitem(){ _i = 15, fr = "Coefficient de friction statique"   ,
			en = "Static friction coefficient"    ,
			cn = "静摩擦系数",
			sp = "Coeficiente de fricción estática",
			cl = "Coeficient de fricció estàtica"
		},
		new langitem(){ _i = 16, fr = "Coefficient de friction dynamique"   ,
			en = "Dynamic friction coefficient"    ,
			cn = "动摩擦系数",
			sp = "Coeficiente de fricción dinámica",
			cl = "Coeficient de fricció dinàmica"
		},
		new langitem(){ _i = 17, fr = "Coefficient de restitution"   ,
			en = "Bouncing coefficient"    ,
			cn = "弹性系数",
			sp = "Coeficiente de restitución",
			cl = "Coeficient de restitució"
		},
		new langitem(){ _i = 18, fr = "La connexion a échouée, la licence est périmée."   ,
			en = "Login has failed, the license is out of date."    ,
			cn = "登陆失败，许可证已过期",
			sp = "El inicio de sesión ha fallado, la licencia ha caducado",
			cl = "L'inici de la sessió ha fallat, la llicència ha caducat"
		},
		new langitem(){ _i = 19, fr = "Entrez le nom de la variable ...",
			en = "Enter the variable name...",
			cn = "请输入变量名称",
			sp = "Ingresa el nombre de la variable...",
			cl = "Ingressa el nom de la variable ..."
		},
		new langitem(){ _i = 20, fr = "Ajouter une variable"   ,
			en = "Add a variable"    ,
			cn = "添加一个变量",
			sp = "Añadir variable",
			cl = "Afegir variable"
		},
		new langitem(){ _i = 21, fr = "Modifier une variable"   ,
			en = "Modify a variable"    ,
			cn = "修改一个变量",
			sp = "Modificar variable",
			cl = "Modificar variable"
		},
		new langitem(){ _i = 22, fr = "Chargement en cours...",
			en = "Loading...",
			cn = "载入中……",
			sp = "Cargando",
			cl = "Carregant"
		},
		new langitem(){ _i = 23, fr = "Supprime le ou les systèmes"   ,
			en = "Delete device(s)" ,
			cn = "删除",
			sp = "Eliminar el o los sistemas",
			cl = "Eliminar el(s) sistema(es)"
		},
		new langitem(){ _i = 24, fr = "Supprimer",
			en = "Delete",
			cn = "删除",
			sp = "Borrar",
			cl = "Esborrar"
		},
		new langitem(){ _i = 25, fr = "Valider",
			en = "Validate" ,
			cn = "验证",
			sp = "Validar",
			cl = "Validar"
		},
		new langitem(){ _i = 26, fr = "Code à communiquer à vos utilisateurs"   ,
			en = "Code to communicate to your users",
			cn = "与您的用户通信的代码",
			sp = "Código para comunicarte con tus usuarios",
			cl = "Codi per comunicar-te amb els teus usuaris"
		},
		new langitem(){ _i = 27, fr = "Mettre à jour",
			en = "Refresh",
			cn = "刷新",
			sp = "Actualizar",
			cl = "Actualitzar"
		},
		new langitem(){ _i = 28, fr = "Perdu"   ,
			en = "Lost"    ,
			cn = "丢失",
			sp = "Perdido" ,
			cl = "Perdut"
		},
		new langitem(){ _i = 29, fr = "Chargement du système" ,
			en = "Loading device" ,
			cn = "加载设备",
			sp = "Cargando el sistema" ,
			cl = "Carregant el sistema"
		},
		new langitem(){ _i = 30, fr = "Chargement de la liste des systèmes"   ,
			en = "Loading devices list"   ,
			cn = "加载设备列表中",
			sp = "Cargando la lista de dispositivos" ,
			cl = "Carregant la llista de dispositius"
		},
		new langitem(){ _i = 31, fr = "Enregistrement du système" ,
			en = "Saving device" ,
			cn = "保存设备",
			sp = "Guardando sistema" ,
			cl = "Desa sistema"
		},
		new langitem(){ _i = 32, fr = "Enregistrement du programme"   ,
			en = "Saving program",
			cn = "节目录像",
			sp = "Guardando el programa",
			cl = "Desa programa"
		},
		new langitem(){ _i = 33, fr = "Utilisez svp la version exécutable de talsaro pour faire ceci"   ,
			en = "Please use the exe talsaro version to do this",
			cn = "请使用EXE版本Talsaro执行此操作",
			sp = "Utiliza por favor la versión exe para realizar esta acción",
			cl = "Utilitza si us plau la versió exe per executar aquesta acció"
		},
		new langitem(){ _i = 34, fr = "Votre quota de sauvegarde de scènes est dépassé."+
			"Vous devez effacer une scène sauvegardée ou disposer d'une licence supérieure pour étendre votre quota.",
			en = "Your scene save quota" +
			"has been exceeded." +
			"You must delete a saved scene or have a higher" +
			"license to extend your quota.",
			cn = "已超过场景保存限制。您必须删除已保存的场景或拥有更高的许可证才能扩展限制。",
			sp = "Se ha excedido el número de escenarios permitidos. Debes eliminar un escenario guardado o tener una licencia superior para guardar más escenarios.",
			cl = "S'ha excedit el nombre d'escenaris permesos. Has de suprimir un escenari desat o tenir una llicència superior per desar més escenaris."
		},
		new langitem(){ _i = 35, fr = "En savoir plus sur les versions",
			en = "I need more informations on versions" ,
			cn = "我需要更多关于版本的信息",
			sp = "Obtén más información sobre las versiones.",
			cl = "Més informació sobre les versions."
		},
		new langitem(){ _i = 36, fr = "Vous devez disposer d'une licence Standard ou Premium pour accéder à ce système"   ,
			en = "You must have a Standard or Premium license to use this device"    ,
			cn = "您必须拥有标准版或高级版许可才能使用此设备",
			sp = "Debes tener una licencia estándar o premium para usar este dispositivo"    ,
			cl = "Has de tenir una llicència estàndard o premium per usar aquest dispositiu"
		},
		new langitem(){ _i = 37, fr = "Chargement de la scène",
			en = "Loading scene" ,
			cn = "加载场景",
			sp = "Cargando escenario" ,
			cl = "Carregant escenari"
		},
		new langitem(){ _i = 38, fr = "Chargement du programme"   ,
			en = "Loading program" ,
			cn = "加载程序",
			sp = "Cargando programa",
			cl = "Carregant programa"
		},
		new langitem(){ _i = 39, fr = "Enregistrement de la scène"   ,
			en = "Saving scene"   ,
			cn = "保存场景",
			sp = "Guardando escenario"   ,
			cl = "Desant escenari"
		},
		new langitem(){ _i = 40, fr = "Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes"   ,
			en = "You must have a Premium license to open the device editor",
			cn = "您必须拥有高级版许可才能打开设备编辑器",
			sp = "Debes tener una licencia Premium para acceder al editor de dispositivos"   ,
			cl = "Has de tenir una llicència Premium per accedir a l'editor de dispositius"
		},
		new langitem(){ _i = 41, fr = "Nom",
			en = "Name",
			cn = "名称",
			sp = "Nombre" ,
			cl = "Nom"
		},
		new langitem(){ _i = 42, fr = "Mot de passe",
			en = "Password",
			cn = "密码",
			sp = "Contraseña",
			cl = "Contrasenya"
		},
		new langitem(){ _i = 43, fr = "Défi",
			en = "Challenge",
			cn = "挑战",
			sp = "Desafío",
			cl = "Desafiament"
		},
		new langitem(){ _i = 44, fr = "Dernier essai",
			en = "Last try",
			cn = "上一次尝试",
			sp = "Último intento",
			cl = "Últim intent"
		},
		new langitem(){ _i = 45, fr = "Nombre d'essais",
			en = "Number of tries",
			cn = "尝试次数",
			sp = "Número de intentos" ,
			cl = "Nombre d'intents"
		},
		new langitem(){ _i = 46, fr = "Niveau atteint",
			en = "Level reached",
			cn = "任务达成",
			sp = "Nivel alcanzado" ,
			cl = "Nivell assolit"
		},
		new langitem(){ _i = 47, fr = "La zone Nom ne peut pas être vide",
			en = "The Name area cannot be void",
			cn = "名称区域不能为空",
			sp = "Debes introducir un nombre" ,
			cl = "Has d'introduir un nom"
		},
		new langitem(){ _i = 48, fr = "Ce nom existe déjà",
			en = "This name is already used",
			cn = "该名称已被使用",
			sp = "Este nombre ya existe" ,
			cl = "Aquest nom ja existeix"
		},
		new langitem(){ _i = 49, fr = "La zone Mot de passe ne peut pas être vide",
			en = "The password area cannot be void",
			cn = "密码区域不能为空",
			sp = "Debes introducir una contraseña" ,
			cl = "Has d'introduir una contrasenya"
		},
		new langitem(){ _i = 50, fr = "Opération réalisée avec succès",
			en = "Done",
			cn = "已完成",
			sp = "Operación realizada con éxito" ,
			cl = "Operació realitzada amb èxit"
		},
		new langitem(){ _i = 51, fr = "Echec :" ,
			en = "Failed:" ,
			cn = "失败：" ,
			sp = "Error",
			cl = "Error"
		},
		new langitem(){ _i = 52, fr = "Chargement d'une vignette" ,
			en = "Load a vignette" ,
			cn = "加载插图",
			sp = "Cargando una miniatura",
			cl = "Carregant una miniatura"
		},
		new langitem(){ _i = 53, fr = "Sélectionner" ,
			en = "Select" ,
			cn = "选择",
			sp = "Seleccionar",
			cl = "Seleccionar"
		},
		new langitem(){ _i = 54, fr = "Impossible de charger la vignette" ,
			en = "Error while loading the vignette" ,
			cn = "加载插图时出错",
			sp = "Error en la carga de la miniatura",
			cl = "Error en la càrrega de la miniatura"
		},
		new langitem(){ _i = 55, fr = "Un corps ne doit pas avoir d'objet parent" ,
			en = "A body must not have a parent" ,
			cn = "主体不能有父级",
			sp = "Un cuerpo no debe tener un objeto padre",
			cl = "Un cos no ha de tenir un objecte pare"
		},
		new langitem(){ _i = 56, fr = "Chargement d'une géométrie" ,
			en = "Load a geometry" ,
			cn = "导入一个几何图形",
			sp = "Carga de una geometría",
			cl = "Càrrega d'una geometria"
		},
		new langitem(){ _i = 57, fr = "Impossible de charger la géométrie" ,
			en = "Error while loading the geometry" ,
			cn = "加载几何图形时出错",
			sp = "Error de carga de la geometría",
			cl = "Error de càrrega de la geometria"
		},
		new langitem(){ _i = 58, fr = "Impossible de traiter la géométrie" ,
			en = "Error while post - processing the geometry" ,
			cn = "处理几何图形时出错",
			sp = "Error al realizar el post-procesamiento de la geometria",
			cl = "Error al realitzar el post-processament de la geometria"
		},
		new langitem(){ _i = 59, fr = "Une géométrie doit avoir un objet parent",
			en = "A geometry must have a parent" ,
			cn = "几何体必须有父级",
			sp = "La geometría debe tener un objeto padre" ,
			cl = "La geometria ha de tenir un objecte pare"
		},
		new langitem(){ _i = 60, fr = "Une led doit avoir un objet parente" ,
			en = "A led must have a parent",
			cn = "led灯必须有父级" ,
			sp = "Un LED debe tener un objeto padre",
			cl = "Un LED ha de tenir un objecte pare"
		},
		new langitem(){ _i = 61, fr = "Un capteur doit avoir un objet parent"   ,
			en = "A sensor must have a parent"    ,
			cn = "传感器必须有父级",
			sp = "Un sensor debe tener un objeto padre",
			cl = "Un sensor ha de tenir un objecte pare"
		},
		new langitem(){ _i = 62, fr = "Cet objet doit avoir un objet parent",
			en = "This object must have a parent",
			cn = "这个对象必须有父级",
			sp = "Este objeto debe tener un objeto padre" ,
			cl = "Aquest objecte ha de tenir un objecte pare"
		},
		new langitem(){ _i = 63, fr = "Une roue doit avoir un objet parent" ,
			en = "A wheel must have a parent" ,
			cn = "轮子必须有父级",
			sp = "Una rueda debe tener un objeto padre",
			cl = "Una roda ha de tenir un objecte pare"
		},
		new langitem(){ _i = 64, fr = "Lance la simulation" ,
			en = "Run the simulation" ,
			cn = "运行仿真",
			sp = "Ejecutando la simulación",
			cl = "Executant la simulació"
		},
		new langitem(){ _i = 65, fr = "Retourne au menu principal" ,
			en = "Go back to the main menu" ,
			cn = "返回主菜单",
			sp = "Volver al menú principal",
			cl = "Tornar a menú principal"
		},
		new langitem(){ _i = 66, fr = "Propriétés, E/S" ,
			en = "Properties, I/Os",
			cn = "属性，输入/输出信号",
			sp = "Propiedades de E/S",
			cl = "Propietats d'E/S"
		},
		new langitem(){ _i = 67, fr = "Stoppe le programme" ,
			en = "Stop the program",
			cn = "停止程序",
			sp = "Detener el programa" ,
			cl = "Aturar el programa"
		},
		new langitem(){ _i = 68, fr = "Autorise la sélection de l'objet en mode player" ,
			en = "Allow the selection of the system in player mode" ,
			cn = "运行模式下允许选择系统",
			sp = "Permite la selección del objeto en modo reproductor" ,
			cl = "Permet la selecció de l'objecte en mode reproductor"
		},
		new langitem(){ _i = 69, fr = "Lance le programme pour le ou les systèmes" ,
			en = "Run the program for the system(s)",
			cn = "运行系统程序",
			sp = "Ejecutar el programa para el(los) dispositivo(s)" ,
			cl = "Executar el programa per al(s) dispositiu(s)"
		},
		new langitem(){ _i = 70, fr = "Entrées sorties" ,
			en = "I/Os",
			cn = "输入/输出信号",
			sp = "Entradas/Salidas",
			cl = "Entrades / Sortides"
		},
		new langitem(){ _i = 71, fr = "Propriétés du mode player" ,
			en = "Player mode properties" ,
			cn = "运行模式属性",
			sp = "Propiedades del modo de jugador",
			cl = "Propietats del mode jugador"
		},
		new langitem(){ _i = 72, fr = "Réinitialise la simulation" ,
			en = "Reset the simulation" ,
			cn = "重置仿真",
			sp = "Reiniciar la simulación",
			cl = "Reiniciar la simulació"
		},
		new langitem(){ _i = 73, fr = "Défini le langage de programmation du système" ,
			en = "Set the programing langage for the system",
			cn = "设置系统的编程语言",
			sp = "Definir el lenguaje de programación del dispositivo" ,
			cl = "Definir el llenguatge de programació del dispositiu"
		},
		new langitem(){ _i = 74, fr = "Quitte l'éditeur Scratch" ,
			en = "Quit Scratch editor",
			cn = "退出Scratch编辑器",
			sp = "Salir del editor de Scratch",
			cl = "Sortir de l'editor de Scratch"
		},
		new langitem(){ _i = 75, fr = "Programme avec Scratch" ,
			en = "Program with Scratch" ,
			cn = "使用Scratch编程",
			sp = "Programar con Scratch" ,
			cl = "Programar amb Scratch"
		},
		new langitem(){ _i = 76, fr = "Autorise la programmation avec Python pour le système en mode player" ,
			en = "Allow the system to be programmed with Python in player mode" ,
			cn = "运行模式下允许对系统进行Python编程",
			sp = "Permitir que el dispositivo se programe con Phyton en modo reproductor" ,
			cl = "Permetre que el dispositiu es programi amb Phyton en mode reproductor"
		},
		new langitem(){ _i = 77, fr = "Lance le programme" ,
			en = "Run the program" ,
			cn = "运行程序",
			sp = "Ejecutar el programa",
			cl = "Executar el programa"
		},
		new langitem(){ _i = 78, fr = "Zoom sur le ou les systèmes",
			en = "Fit to view system(s)",
			cn = "切换最佳视角",
			sp = "Zoom en el(los) sistema(s)",
			cl = "Zoom al(s) sistema(es)"
		},
		new langitem(){ _i = 79, fr = "Change de gizmo" ,
			en = "Siwtch from gizmos" ,
			cn = "转换小控件",
			sp = "Cambiar artilugio",
			cl = "Canviar artefacte"
		},
		new langitem(){ _i = 80, fr = "Stoppe la simulation" ,
			en = "Stop the simulation" ,
			cn = "停止仿真",
			sp = "Detener la simulación",
			cl = "Aturar la simulació"
		},
		new langitem(){ _i = 81, fr = "Physique" ,
			en = "Physic" ,
			cn = "物理属性设置",
			sp = "Física" ,
			cl = "Física"
		},
		new langitem(){ _i = 82, fr = "Transformations" ,
			en = "Transform",
			cn = "坐标及尺寸设置",
			sp = "Transformaciones" ,
			cl = "Transformacions"
		},
		new langitem(){ _i = 83, fr = "Positionne le système",
			en = "Set the system position",
			cn = "设置系统位置",
			sp = "Establecer la posición del dispositivo" ,
			cl = "Establir la posició del dispositiu"
		},
		new langitem(){ _i = 84, fr = "Ouvre une scène depuis le cloud",
			en = "Open a scene from the cloud",
			cn = "从云端打开场景",
			sp = "Abrir un escenario de la nube" ,
			cl = "Obrir un escenari del núvol"
		},
		new langitem(){ _i = 85, fr = "Charge un programme depuis le cloud pour le ou les systèmes" ,
			en = "Load a program from the cloud for the system(s)",
			cn = "从云端为系统加载程序",
			sp = "Cargar un programa desde la nube para el(los) dispositivo(s)" ,
			cl = "Carregar un programa des del núvol per al(s) dispositiu(s)"
		},
		new langitem(){ _i = 86, fr = "Sauvegarde un programme dans le cloud" ,
			en = "Save a program to the cloud" ,
			cn = "保存程序到云端",
			sp = "Guardar el programa en la nube" ,
			cl = "Desar el programa en el núvol"
		},
		new langitem(){ _i = 87, fr = "Bascule en mode \"édition\"" ,
			en = "Switch to editor mode" ,
			cn = "切换至编辑模式",
			sp = "Cambiar al modo editor" ,
			cl = "Canviar a mode editor"
		},
		new langitem(){ _i = 88, fr = "Bascule en mode \"player\"" ,
			en = "Switch to player mode" ,
			cn = "切换至运行模式",
			sp = "Cambiar al modo jugador",
			cl = "Canviar a mode jugador"
		},
		new langitem(){ _i = 89, fr = "Clone le ou les systèmes" ,
			en = "Duplicate system(s)" ,
			cn = "复制系统",
			sp = "Duplicar dispositivo(s)" ,
			cl = "Duplicar dispositiu(s)"
		},
		new langitem(){ _i = 90, fr = "Identifiant" ,
			en = "ID" ,
			cn = "ID/名称",
			sp = "ID" ,
			cl = "ID"
		},
		new langitem(){ _i = 91, fr = "Autorise l'attache de la caméra au système en mode player" ,
			en = "Allow the camera to be attached to the system in player mode" ,
			cn = "运行模式下允许摄像机连接到系统",
			sp = "Permitir que la cámara se conecte al dispositivo en modo reproductor" ,
			cl = "Permetre que la càmera es connecti al dispositiu en mode reproductor"
		},
		new langitem(){ _i = 92, fr = "Sauvegarde la scène en cours dans le cloud" ,
			en = "Save the current scene to the cloud",
			cn = "将当前场景保存到云端",
			sp = "Salvar el escenario actual en la nube" ,
			cl = "Desar l'escenari actual en el núvol"
		},
		new langitem(){ _i = 93, fr = "Programme avec Python" ,
			en = "Program with Python" ,
			cn = "使用Python编程",
			sp = "Programar con Phyton" ,
			cl = "Programar amb Phyton"
		},
		new langitem(){ _i = 94, fr = "Crée une nouvelle scène : efface la scène en cours" ,
			en = "Create a new scene : erase the current scene",
			cn = "创建新场景：删除当前场景",
			sp = "Crear un escenario: borrar el escenario actual" ,
			cl = "Crear un escenari: esborrar l'escenari actual"
		},
		new langitem(){ _i = 95, fr = "Autorise la programmation avec Scratch pour le système en mode player" ,
			en = "Allow the system to be programmed with Scratch in player mode" ,
			cn = "运行模式下允许对系统进行Scratch编程",
			sp = "Permitir la programación del dispositivo con Scratch en modo reproductor" ,
			cl = "Permetre la programació del dispositiu amb Scratch en mode reproductor"
		},
		new langitem(){ _i = 96, fr = "Réintialise la simulation" ,
			en = "Reset the simulation" ,
			cn = "重置仿真",
			sp = "Reiniciar la programación" ,
			cl = "Reiniciar la programació"
		},
		new langitem(){ _i = 97, fr = "Efface l'élément sélectionné" ,
			en = "Delete the selected item" ,
			cn = "删除选定项目",
			sp = "Borrar el elemento seleccionado" ,
			cl = "Esborrar l'element seleccionat"
		},
		new langitem(){ _i = 98, fr = "Sauvegarde le système" ,
			en = "Save the device" ,
			cn = "保存设备",
			sp = "Guardar el sistema" ,
			cl = "Desar el sistema"
		},
		new langitem(){ _i = 99, fr = "Normalise l'objet sélectionné" ,
			en = "Normalize the selected objet",
			cn = "规范选定对象",
			sp = "Normalizar el objeto seleccionado" ,
			cl = "Normalitzar l'objecte seleccionat"
		},
		new langitem(){ _i = 100, fr = "Quitte l'éditeur de systeme" ,
			en = "Quit the device editor" ,
			cn = "退出设备编辑器",
			sp = "Salir del editor de sistemas",
			cl = "Sortir de l'editor de sistemes"
		},
		new langitem(){ _i = 101, fr = "Normalise l'élément sélectionné" ,
			en = "Normalize the selected item" ,
			cn = "规范选定项目",
			sp = "Normalizar el objeto seleccionado" ,
			cl = "Normalitzar l'objecte seleccionat"
		},
		new langitem(){ _i = 102, fr = "Duplique l'élément sélectionné" ,
			en = "Duplicate the selected item",
			cn = "复制选定项目",
			sp = "Duplicar el elemento" ,
			cl = "Duplicar l'element"
		},
		new langitem(){ _i = 103, fr = "Charge un système" ,
			en = "Load a device" ,
			cn = "载入一个设备",
			sp = "Cargar un sistema" ,
			cl = "Carregar un sistema"
		},
		new langitem(){ _i = 104, fr = "Crée un nouveau système" ,
			en = "Create a new device" ,
			cn = "创建一个新设备",
			sp = "Cargar un nuevo sistema" ,
			cl = "Carregar un nou sistema"
		},
		new langitem(){ _i = 105, fr = "Test le système" ,
			en = "Test the device" ,
			cn = "测试设备",
			sp = "Probar el sistema" ,
			cl = "Provar el sistema"
		},
		new langitem(){ _i = 106, fr = "Stoppe le test" ,
			en = "End the test" ,
			cn = "停止测试",
			sp = "Termina la prueba" ,
			cl = "Acaba la prova"
		},
		new langitem(){ _i = 107, fr = "Active le mode manuel" ,
			en = "Activate manual mode" ,
			cn = "激活手动模式",
			sp = "Activar el modo manual",
			cl = "Activa el mode manual"
		},
		new langitem(){ _i = 108, fr = "Active le mode auto" ,
			en = "Activate auto mode" ,
			cn = "激活自动模式",
			sp = "Activar el modo automático" ,
			cl = "Activa el mode automàtic"
		},
		new langitem(){ _i = 109, fr = "Ouvre la page de configuration", en = "Open the setup page" ,
			cn = "打开设置页面",
			sp = "Abrir la página de configuración" ,
			cl = "Obrir la pàgina de configuració"
		},
		new langitem(){ _i = 110, fr = "Lance l'éditeur de système" , en = "Run the systems editor" ,
			cn = "运行系统编辑器",
			sp = "Ejecutar el editor de sistemas" ,
			cl = "Executar l'editor de sistemes"
		},
		new langitem(){ _i = 111, fr = "Lance l'éditeur de simulations" , en = "Run the simulations editor" ,
			cn = "运行仿真编辑器",
			sp = "Ejecutar el editor de simulaciones" ,
			cl = "Executar l'editor de simulacions"
		},
		new langitem(){ _i = 112, fr = "Lance l'éditeur de programme du système" ,
			en = "Run the program editor for the system" ,
			cn = "运行程序编辑系统",
			sp = "Ejecutar el editor de programa para el dispositivo" ,
			cl = "Executar l'editor de programa per al dispositiu"
		},
		new langitem(){ _i = 113, fr = "Active ou désactive le mode plein écran" ,
			en = "Switch to or out fullscreen mode" ,
			cn = "进入或退出全屏模式",
			sp = "Activar o desactivar el modo pantalla completa" ,
			cl = "Activar o desactivar el mode pantalla completa"
		},
		new langitem(){ _i = 114, fr = "Retour vers la page de connexion" ,
			en = "Return to the login page",
			cn = "返回登陆页面",
			sp = "Volver a la página de inicio de sesión" ,
			cl = "Tornar a la pàgina d'inici de sessió"
		},
		new langitem(){ _i = 115, fr = "Lance le joueur de simulations" , en = "Run the simulations player" ,
			cn = "运行仿真",
			sp = "Ejecutar el reproductor de simulaciones" ,
			cl = "Executar el reproductor de simulacions"
		},
		new langitem(){ _i = 116, fr = "Configure les utilisateurs" , en = "Setup the users" ,
			cn = "设置用户",
			sp = "Configurar usuarios" ,
			cl = "Establir els usuaris"
		},
		new langitem(){ _i = 117, fr = "Demander une licence d'essai gratuite" ,
			en = "Request a free trial license" ,
			cn = "申请免费试用许可证",
			sp = "Solicitar una licencia de prueba gratuita" ,
			cl = "Demana una llicència de prova gratuïta"
		},
		new langitem(){ _i = 118, fr = "Importer" , en = "Import" ,
			cn = "导入",
			sp = "Importar" ,
			cl = "Importa"
		},
		new langitem(){ _i = 119, fr = "Ouvrir" ,
			en = "Open" ,
			cn = "开启",
			sp = "Abrir",
			cl = "Obrir"
		},
		new langitem(){ _i = 120, fr = "Supprimer ?",
			en = "Delete?",
			cn = "删除？",
			sp = "Borrar?" ,
			cl = "Esborrar?"
		},
		new langitem(){ _i = 121, fr = "Oui", en = "Yes",
			cn = "是",
			sp = "Sí" ,
			cl = "Sí"
		},
		new langitem(){ _i = 122, fr = "Non", en = "No",
			cn = "否",
			sp = "?o" ,
			cl = "?O"
		},
		new langitem(){ _i = 123, fr = "Partager", en = "Share" ,
			cn = "共享",
			sp = "Compartir" ,
			cl = "Compartir"
		},
		new langitem(){ _i = 124, fr = "Recevoir un partage", en = "Receive a sharing" ,
			cn = "接收一个共享",
			sp = "Recibir una compartición",
			cl = "Rebre una compartició"
		},
		new langitem(){ _i = 125, fr = "Code de partage :", en = "Sharing code:" ,
			cn = "共享代码:",
			sp = "Compartir código",
			cl = "Compartir codi"
		},
		new langitem(){ _i = 126, fr = "Envoyer par email", en = "Send by email" ,
			cn = "通过邮件发送",
			sp = "Enviar por email" ,
			cl = "Enviar per email"
		},
		new langitem(){ _i = 127, fr = "Scène importée", en = "Scene has been imported" ,
			cn = "场景已经成功导入",
			sp = "Se ha importado el escenario",
			cl = "S'ha importat l'escenari"
		},
		new langitem(){ _i = 128, fr = "L'import a échoué", en = "Import has failed" ,
			cn = "导入失败",
			sp = "Fallo en la importación",
			cl = "Fallada en la importació"
		},
		new langitem(){ _i = 129, fr = "Sélection d'une scène à partager", en = "Select a scene to share" ,
			cn = "选择一个将要分享的场景",
			sp = "Selecciona el escenario a compartir" ,
			cl = "Selecciona l'escenari a compartir"
		},
		new langitem(){ _i = 130, fr = "Entrez le code de partage", en = "Enter the sharing code" ,
			cn = "进入共享代码",
			sp = "Introduce el código para compartir" ,
			cl = "Introdueix el codi per compartir"
		},
		new langitem(){ _i = 131, fr = "Retourne au menu de configuration", en = "Go back to setup menu" ,
			cn = "返回设置菜单",
			sp = "Volver al menú de configuración" ,
			cl = "Tornar a menú de configuració"
		},
		new langitem(){ _i = 132, fr = "Licence accordée à", en = "License granted to" ,
			cn = "许可证授予",
			sp = "Licencia otorgada a",
			cl = "Llicència atorgada a"
		},
		new langitem(){ _i = 133, fr = "Edition Premium", en = "Premium Edition" ,
			cn = "高级版",
			sp = "Edición Premium",
			cl = "Edició Premium"
		},
		new langitem(){ _i = 134, fr = "Edition Standard", en = "Standard Edition" ,
			cn = "标准版",
			sp = "Edición Estándar",
			cl = "Edició Estàndard"
		},
		new langitem(){ _i = 135, fr = "Mode Player", en = "Player mode" ,
			cn = "运行模式",
			sp = "Modo jugador",
			cl = "Mode jugador"
		},
		new langitem(){ _i = 136, fr = "Edition Un robot", en = "One robot Edition" ,
			cn = "基础版",
			sp = "Edición Un robot",
			cl = "Edició Un robot"
		},
		new langitem(){ _i = 137, fr = "Mode Player Un robot", en = "Player mode One robot" ,
			cn = "单个机器人的运行模式",
			sp = "Modo reproductor Un robot",
			cl = "Mode reproductor Un robot"
		},
		new langitem(){ _i = 138, fr = "Retourne à la page de connexion", en = "Go back to login page" ,
			cn = "返回登录界面",
			sp = "Volver a la página de inicio de sesión" ,
			cl = "Tornar a la pàgina d'inici de sessió"
		},
		new langitem(){ _i = 139, fr = "Très basse", en = "Very low" ,
			cn = "非常低",
			sp = "Muy bajo" ,
			cl = "Molt baix"
		},
		new langitem(){ _i = 140, fr = "Basse", en = "Low" ,
			cn = "低",
			sp = "Bajo",
			cl = "Baix"
		},
		new langitem(){ _i = 141, fr = "Moyenne", en = "Medium" ,
			cn = "中等",
			sp = "Medio",
			cl = "Medi"
		},
		new langitem(){ _i = 142, fr = "Haute", en = "High" ,
			cn = "高",
			sp = "Alto",
			cl = "Alt"
		},
		new langitem(){ _i = 143, fr = "Très haute", en = "Very high" ,
			cn = "非常高",
			sp = "Muy alto" ,
			cl = "Molt alt"
		},
		new langitem(){ _i = 144, fr = "Ultra", en = "Ultra" ,
			cn = "顶级",
			sp = "Ultra",
			cl = "Ultra"
		},
		new langitem(){ _i = 145, fr = "Eteint", en = "Turn off" , sp = "apagar" , cn = "关闭" , cl = "apagar"},
		new langitem(){ _i = 146, fr = "Allume", en = "Turn on" , sp = "encender" , cn = "打开" , cl = "encendre"},
		new langitem(){ _i = 147, fr = "Défini la couleur", en = "Set color" , sp = "establecer color" , cn = "设置颜色" , cl = "establir color"},
		new langitem(){ _i = 148, fr = "pour", en = "for" , sp = "para", cn = "for" , cl = "per"},
		new langitem(){ _i = 149, fr = "Rouge {V:100}%, Vert {V:100}%, Bleu {V:100}%", en = "Red {V:100}%, Green {V:100}%, Blue {V:100}%" , sp = "Rojo {V: 100}%, Verde {V: 100}%, Azul {V: 100}%", cn = "红 {V:100}%, 绿 {V:100}%, 蓝 {V:100}%", cl = "Vermell {V: 100}%, Verd {V: 100}%, Blau {V: 100}%"},
		new langitem(){ _i = 150, fr = "Composante rouge", en = "Red component", cn = "红色元件", cl = ""},
		new langitem(){ _i = 151, fr = "Composante verte", en = "Green component", cn = "绿色元件", cl = ""},
		new langitem(){ _i = 152, fr = "Composante bleue", en = "Blue component", cn = "蓝色元件", cl = ""},
		new langitem(){ _i = 153, fr = "Capteur de distance", en = "Distance sensor" , sp = "sensor de distancia", cn = "距离传感器", cl = ""},
		new langitem(){ _i = 154, fr = "Vrai", en = "True" , sp = "verdadero" , cn = "真" , cl = "veritable"},
		new langitem(){ _i = 155, fr = "Faux", en = "False" , sp = "falso" , cn = "假" , cl = "fals"},
		new langitem(){ _i = 156, fr = "Ligne détectée", en = "Line detected" , sp = "línea detectada" , cn = "检测边线" , cl = "línia detectada"},
		new langitem(){ _i = 157, fr = "Objet détecté", en = "Object detected" , sp = "Objeto detectado" , cn = "检测对象" , cl = "Objecte detectat"},
		new langitem(){ _i = 158, fr = "Défini la puissance du moteur", en = "Set motor power" , sp = "establecer la potencia del motor" , cn = "设定电机功率", cl = "establir la potència del motor"},
		new langitem(){ _i = 159, fr = "à", en = "to" , sp = "a" , cn = "to" , cl = "a"},
		new langitem(){ _i = 160, fr = "Défi terminé !", en = "Challenge finished!" , sp = "¡Desafío terminado!" , cn = "挑战完成！" , cl = "Desafiament acabat!"},
		new langitem(){ _i = 161, fr = "Niveau", en = "Level" , sp = "Nivel" , cn = "等级" , cl = "Nivell"},
		new langitem(){ _i = 162, fr = "terminé", en = "finished" , sp = "terminado" , cn = "完成" , cl = "acabat"},
		new langitem(){ _i = 163, fr = "(édition...)", en = "(edit...)" , sp = "(editar ...)" , cn = "(编辑...)" , cl = "(editar ...)"},
		new langitem(){ _i = 164, fr = "Voulez-vous vraiment vous déconnecter ?", en = "Do you really want to logout?" , cn = "确定退出？" , sp = "¿Realmente quieres cerrar sesión?", cl = "Realment vols tancar sessió?"},
		new langitem(){ _i = 165, fr = "Effacer définitivement l'utilisateur", en = "Sure you want to delete user" , cn = "确认删除用户" , sp = "Seguro que quieres eliminar el usuario" , cl = "Segur que vols eliminar l'usuari"},
		new langitem(){ _i = 166, fr = "Tout effacer", en = "Delete all" , cn = "全部删除" , sp = " Eliminar todo" , cl = "Eliminar tot"},
		new langitem(){ _i = 167, fr = "Exporter", en = "Export" , cn = "导出" , sp = " Exportar" , cl = "Exportar"},
		new langitem(){ _i = 168, fr = "Configure les groupes d'utilisateurs", en = "Setup the users groups" , cn = "设置用户组" , sp = " Configurar los grupos de usuarios" , cl ="Configurar els grups d'usuaris"},
		new langitem(){ _i = 169, fr = "Filtre", en = "Filter" , cn = "过滤器" , sp = " Filtro"  ,cl = "Filtre"},
		new langitem(){ _i = 170, fr = "Enregistrement d'un fichier texte", en = "Save a text file" , cn = "保存文本文件" , sp = " Guardar un archivo de texto" , cl = "Desar un fitxer de text"},
		new langitem(){ _i = 171, fr = "Nom(s) des scènes", en = "Scenes name(s)" , cn = "场景名称" , sp = " Nombre(s) de escenario(s)" , cl = "Nom(s) d'escenari(s)"},
		new langitem(){ _i = 172, fr = "Editeur de scènes", en = "Scenes editor" , cn = "场景编辑器" , sp = " Editor de escenarios"  ,cl = "Editor d'escenaris"},
		new langitem(){ _i = 173, fr = "Editeur de systèmes", en = "Devices editor" , cn = "设备编辑器" , sp = " Editor de sistemas", cl = "Editor de sistemes"},
		new langitem(){ _i = 174, fr = "Effacer définitivement le groupe", en = "Really delete the group" , cn = "确认删除该组" , sp = " Eliminar definitivamente el grupo" , cl = "Eliminar definitivament el grup"},

		new langitem(){ _i = 10000, fr = "Evènements#6#00bfff\r\n"+
			"Contrôle#7#19abff\r\n"+
			"Opérateurs#8#59c059\r\n"+
			"Mise au point#200#808080",
			en = "Events#6#00bfff\r\n" +
			"Control#7#19abff\r\n" +
			"Operators#8#59c059\r\n" +
			"Debug#200#808080",
			cn = "事件#6#00bfff\r\n" +
			"控制#7#19abff\r\n" +
			"操作符#8#59c059\r\n" +
			"调试#200#808080",
			sp = "Eventos#6#00bfff\r\n" +
			"Controlar#7#19abff\r\n" +
			"Operadores#8#59c059\r\n" +
			"Depurar#200#808080",
			cl = " Esdeveniments#6#00bfff\r\n" +
			"controlar#7#19abff\r\n" +
			"Operadors#8#59c059\r\n" +
			"Depurar#200#808080"
		},
		new langitem(){ _i = 10001, fr = "starter#6#6000001#Quand le programme démarre#006080#00bfff\r\n"+
			"starter#6#6000002#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est pressée#006080#00bfff\r\n"+
			"starter#6#6000003#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est relâchée#006080#00bfff\r\n"+
			"forever#7#7000002#Pour toujours{2:^}#105080#19abff\r\n"+
			"if#7#7000003#Si {B} alors#105080#19abff\r\n"+
			"ifelse#7#7000004#Si {B} alors{2:autrement}#105080#19abff\r\n"+
			"bvalue#8#8000006#{V} < {V}#306030#59c059\r\n"+
			"bvalue#8#8000007#{V} = {V}#306030#59c059\r\n"+
			"bvalue#8#8000008#{V} > {V}#306030#59c059\r\n"+
			"value#8#8000002#{V} + {V}#306030#59c059\r\n"+
			"bvalue#8#8000009#{B} et {B}#306030#59c059\r\n"+
			"bvalue#8#800000a#{B} ou {B}#306030#59c059\r\n"+
			"bvalue#8#800000b#non {B}#306030#59c059\r\n"+
			"value#8#8000003#{V} - {V}#306030#59c059\r\n"+
			"value#8#8000004#{V} * {V}#306030#59c059\r\n"+
			"value#8#8000005#{V} / {V}#306030#59c059\r\n"+
			"value#8#800000c#Valeur aléatoire entre {V:0} et {V:100}#306030#59c059\r\n"+
			"regular#7#7000001#Attendre {V:1} secondes#105080#19abff\r\n"+
			"regular#7#7000005#Attendre jusqu'à {B}#105080#19abff\r\n"+
			"loop#7#7000006#répéter jusqu'à {B}{2:^}#105080#19abff\r\n"+
			"loop#7#7000007#Répéter {V} fois{2:^}#105080#19abff\r\n" +
			"regular#200#fff0001#Ouvrir la console#404040#808080\r\n" +
			"regular#200#fff0002#Fermer le console#404040#808080\r\n" +
			"regular#200#fff0003#Afficher {V}#404040#808080",
			en = "starter#6#6000001#When starts up#006080#00bfff\r\n" +
			"starter#6#6000002#When {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} key is pressed#006080#00bfff\r\n" +
			"starter#6#6000003#When {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} key is released#006080#00bfff\r\n" +
			"forever#7#7000002#Forever{2:^}#105080#19abff\r\n" +
			"if#7#7000003#If {B} then#105080#19abff\r\n" +
			"ifelse#7#7000004#If {B} then{2:else}#105080#19abff\r\n" +
			"bvalue#8#8000006#{V} < {V}#306030#59c059\r\n" +
			"bvalue#8#8000007#{V} = {V}#306030#59c059\r\n" +
			"bvalue#8#8000008#{V} > {V}#306030#59c059\r\n" +
			"bvalue#8#8000009#{B} and {B}#306030#59c059\r\n" +
			"bvalue#8#800000a#{B} or {B}#306030#59c059\r\n" +
			"bvalue#8#800000b#not {B}#306030#59c059\r\n" +
			"value#8#8000002#{V} + {V}#306030#59c059\r\n" +
			"value#8#8000003#{V} - {V}#306030#59c059\r\n" +
			"value#8#8000004#{V} * {V}#306030#59c059\r\n" +
			"value#8#8000005#{V} / {V}#306030#59c059\r\n" +
			"value#8#800000c#Random value between {V:0} and {V:100}#306030#59c059\r\n" +
			"regular#7#7000001#Wait {V:1} seconds#105080#19abff\r\n" +
			"regular#7#7000005#Wait until {B}#105080#19abff\r\n" +
			"loop#7#7000006#Repeat until {B}{2:^}#105080#19abff\r\n" +
			"loop#7#7000007#Repeat {V} times{2:^}#105080#19abff\r\n" +
			"regular#200#fff0001#Open console#404040#808080\r\n" +
			"regular#200#fff0002#Close console#404040#808080\r\n" +
			"regular#200#fff0003#Print {V}#404040#808080",
			cn = "starter#6#6000001#当启动时#006080#00bfff\r\n" +
			"starter#6#6000002#当 {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} 键被按下时#006080#00bfff\r\n" +
			"starter#6#6000003#当 {V[space;up;down;right;left;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:space} 键松开时#006080#00bfff\r\n" +
			"forever#7#7000002#永久{2:^}#105080#19abff\r\n" +
			"if#7#7000003#If {B} then#105080#19abff\r\n" +
			"ifelse#7#7000004#If {B} then{2:else}#105080#19abff\r\n" +
			"bvalue#8#8000006#{V} < {V}#306030#59c059\r\n" +
			"bvalue#8#8000007#{V} = {V}#306030#59c059\r\n" +
			"bvalue#8#8000008#{V} > {V}#306030#59c059\r\n" +
			"bvalue#8#8000009#{B} and {B}#306030#59c059\r\n" +
			"bvalue#8#800000a#{B} or {B}#306030#59c059\r\n" +
			"bvalue#8#800000b#not {B}#306030#59c059\r\n" +
			"value#8#8000002#{V} + {V}#306030#59c059\r\n" +
			"value#8#8000003#{V} - {V}#306030#59c059\r\n" +
			"value#8#8000004#{V} * {V}#306030#59c059\r\n" +
			"value#8#8000005#{V} / {V}#306030#59c059\r\n" +
			"value#8#800000c#随机值介于 {V:0} 到 {V:100} 之间#306030#59c059\r\n" +
			"regular#7#7000001#等待 {V:1} 秒#105080#19abff\r\n" +
			"regular#7#7000005#等待 直到 {B}#105080#19abff\r\n" +
			"loop#7#7000006#重复直到 {B}{2:^}#105080#19abff\r\n" +
			"loop#7#7000007#重复 {V}（按次数）{2:^}#105080#19abff\r\n" +
			"regular#200#fff0001#打开控制台#404040#808080\r\n" +
			"regular#200#fff0002#关必控制台#404040#808080\r\n" +
			"regular#200#fff0003#打印 {V}#404040#808080",
			sp = "starter#6#6000001#al iniciar#006080#00bfff\r\n" +
			"starter#6#6000002#al presionar tecla {V[espacio;flecha arriba;flecha abajo;flecha derecha;flecha izquierda;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espacio}#006080#00bfff\r\n" +
			"starter#6#6000003#al liberar la tecla {V[espacio;flecha arriba;flecha abajo;flecha derecha;flecha izquierda;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espacio}#006080#00bfff\r\n" +
			"forever#7#7000002#por siempre{2:^}#105080#19abff\r\n" +
			"if#7#7000003#si {B} entonces#105080#19abff\r\n" +
			"ifelse#7#7000004#si {B} entonces{2:si no}#105080#19abff\r\n" +
			"bvalue#8#8000006#{V} < {V}#306030#59c059\r\n" +
			"bvalue#8#8000007#{V} = {V}#306030#59c059\r\n" +
			"bvalue#8#8000008#{V} > {V}#306030#59c059\r\n" +
			"bvalue#8#8000009#{B} y {B}#306030#59c059\r\n" +
			"bvalue#8#800000a#{B} o {B}#306030#59c059\r\n" +
			"bvalue#8#800000b#no {B}#306030#59c059\r\n" +
			"value#8#8000002#{V} + {V}#306030#59c059\r\n" +
			"value#8#8000003#{V} - {V}#306030#59c059\r\n" +
			"value#8#8000004#{V} * {V}#306030#59c059\r\n" +
			"value#8#8000005#{V} / {V}#306030#59c059\r\n" +
			"value#8#800000c#número aleatorio entre {V:0} y {V:100}#306030#59c059\r\n" +
			"regular#7#7000001#esperar {V:1} segundos#105080#19abff\r\n" +
			"regular#7#7000005#esperar hasta que {B}#105080#19abff\r\n" +
			"loop#7#7000006#repetir hasta que {B}{2:^}#105080#19abff\r\n" +
			"loop#7#7000007#repetir {V} veces{2:^}#105080#19abff\r\n" +
			"regular#200#fff0001#abrir consola#404040#808080\r\n" +
			"regular#200#fff0002#cerrar consola#404040#808080\r\n" +
			"regular#200#fff0003#Imprimir {V}#404040#808080",
			cl = "starter#6#6000001#A l'iniciar#006080#00bfff\r\n" +
			"starter#6#6000002#Al pressionar tecla {V[espai;fletxa amunt;fletxa avall;fletxa dreta;fletxa esquerra;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:Espai}#006080#00bfff\r\n" +
			"starter#6#6000003#A l'alliberar la tecla {V[espai;fletxa amunt;fletxa avall;fletxa dreta;fletxa esquerra;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:Espai}#006080#00bfff\r\n" +
			"forever#7#7000002#Per sempre {2:^}#105080#19abff\r\n" +
			"if#7#7000003#Si {B} llavors#105080#19abff\r\n" +
			"ifelse#7#7000004#Si {B} llavors{2: si no}#105080#19abff\r\n" +
			"bvalue#8#8000006#{V} < {V}#306030#59c059\r\n" +
			"bvalue#8#8000007#{V} = {V}#306030#59c059\r\n" +
			"bvalue#8#8000008#{V} > {V}#306030#59c059\r\n" +
			"bvalue#8#8000009#{B} i {B}#306030#59c059\r\n" +
			"bvalue#8#800000a#{B} o {B}#306030#59c059\r\n" +
			"bvalue#8#800000b#No {B}#306030#59c059\r\n" +
			"value#8#8000002#{V} + {V}#306030#59c059\r\n" +
			"value#8#8000003#{V} - {V}#306030#59c059\r\n" +
			"value#8#8000004#{V} * {V}#306030#59c059\r\n" +
			"value#8#8000005#{V} / {V}#306030#59c059\r\n" +
			"value#8#800000c#Nombre aleatori entre {V: 0} i {V: 100}#306030#59c059\r\n" +
			"regular#7#7000001#Esperar {V:1} segons#105080#19abff\r\n" +
			"regular#7#7000005#Esperar fins que {B}#105080#19abff\r\n" +
			"loop#7#7000006#Repetir fins que {B}{2: ^}#105080#19abff\r\n" +
			"loop#7#7000007#Repetir {V} vegades{2: ^}#105080#19abff\r\n" +
			"regular#200#fff0001#Obrir consola#404040#808080\r\n" +
			"regular#200#fff0002#Tancar consola#404040#808080\r\n" +
			"regular#200#fff0003#Imprimir {V}#404040#808080"
		},
		new langitem(){ _i = 10002, fr = "mBot#2#ff6699", en = "mBot#2#ff6699", cn = "mBot#2#ff6699", sp = "mBot#2#ff6699", cl = "mBot#2#ff6699"},
		new langitem(){ _i = 10003, fr = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Led droite R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"regular#2#e00000a#Led gauche R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000001#Capteur de ligne droit#706025#e6bf4c\r\n" +
			"bvalue#2#e000002#Capteur de ligne gauche#706025#e6bf4c\r\n" +
			"value#2#e000000#Distance capteur us en cm#706025#e6bf4c",
			en = "regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Right led R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"regular#2#e00000a#Left led R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000001#Right line sensor#706025#e6bf4c\r\n" +
			"bvalue#2#e000002#Left line sensor#706025#e6bf4c\r\n" +
			"value#2#e000000#Us sensor distance in cm#706025#e6bf4c" ,
			cn = "regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#右侧指示灯 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff\r\n" +
			"regular#2#e00000a#左侧指示灯 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000001#右侧边线传感器#706025#e6bf4c\r\n" +
			"bvalue#2#e000002#左侧边线传感器#706025#e6bf4c\r\n" +
			"value#2#e000000#距离传感器（检测单位为厘米）#706025#e6bf4c" ,
			sp = "regular#2#e000008#motor derecha {V: 100}% y motor izquierda{V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Led derecha R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"regular#2#e00000a#Led izquierda R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000001#Sensor de línea derecha#706025#e6bf4c\r\n" +
			"bvalue#2#e000002#Sensor de línea izquierda#706025#e6bf4c\r\n" +
			"value#2#e000000#Distancia del sensor de ultasonidos. En cm#706025#e6bf4c" ,
			cl = "regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Led dreta R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"regular#2#e00000a#Led esquerra R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000001#Sensor de línia dreta#706025#e6bf4c\r\n" +
			"bvalue#2#e000002#Sensor de línia esquerra#706025#e6bf4c\r\n" +
			"value#2#e000000#Distància de el sensor de ultasonidos. En cm#706025#e6bf4c"
		},
		new langitem(){ _i = 10004, fr = "Tello#2#ff6699", en = "Tello#2#ff6699", cn = "Tello#2#ff6699", sp = "Tello#2#ff6699", cl = "Tello#2#ff6699"},
		new langitem(){ _i = 10005, fr = "regular#2#e000000#Décoller#000000#101010\r\n" +
			"regular#2#e000001#Attérir#000000#101010\r\n" +
			"regular#2#e000003#Monter {V:50}cm#000000#101010\r\n" +
			"regular#2#e000004#Descendre {V:50}cm#000000#101010\r\n" +
			"regular#2#e000005#Aller à gauche {V:50}cm#000000#101010\r\n" +
			"regular#2#e000006#Aller à droite {V:50}cm#000000#101010\r\n" +
			"regular#2#e000007#Avancer {V:50}cm#000000#101010\r\n" +
			"regular#2#e000008#Reculer {V:50}cm#000000#101010\r\n" +
			"regular#2#e000009#Tourner {V:90}degrés sens horaire#000000#101010\r\n" +
			"regular#2#e00000a#Tourner {V:90}degrés sens anti horaire#000000#101010\r\n" +
			"regular#2#e00000b#Fly to the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010" ,
			en = "regular#2#e000000#Take off#000000#101010\r\n" +
			"regular#2#e000001#Land#000000#101010\r\n" +
			"regular#2#e000003#Fly up {V:50}cm#000000#101010\r\n" +
			"regular#2#e000004#Fly down {V:50}cm#000000#101010\r\n" +
			"regular#2#e000005#Fly left {V:50}cm#000000#101010\r\n" +
			"regular#2#e000006#Fly right {V:50}cm#000000#101010\r\n" +
			"regular#2#e000007#Fly forward {V:50}cm#000000#101010\r\n" +
			"regular#2#e000008#Fly backward {V:50}cm#000000#101010\r\n" +
			"regular#2#e000009#Rotate {V:90}degree clockwise#000000#101010\r\n" +
			"regular#2#e00000a#Rotate {V:90}degree counter clockwise#000000#101010\r\n" +
			"regular#2#e00000b#Fly to the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010" ,
			cn = "regular#2#e000000#起飞#000000#101010\r\n" +
			"regular#2#e000001#着陆#000000#101010\r\n" +
			"regular#2#e000003#向上飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000004#向下飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000005#向左飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000006#向右飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000007#向前飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000008#向后飞行 {V:50}cm#000000#101010\r\n" +
			"regular#2#e000009#顺时针旋转 {V:90}#000000#101010\r\n" +
			"regular#2#e00000a#逆时针旋转 {V:90}#000000#101010\r\n" +
			"regular#2#e00000b#飞行到任务点 x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010" ,
			sp = "regular#2#e000000#Despegar#000000#101010\r\n" +
			"regular#2#e000001#Tierra#000000#101010\r\n" +
			"regular#2#e000003#Volar hacia arriba {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000004#Volar hacia abajo {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000005#Volar a la izquierda {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000006#Volar a la derecha {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000007#Volar hacia adelante {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000008#Volar hacia atrás {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000009#Girar {V: 90} grados en sentido horario#000000#101010\r\n" +
			"regular#2#e00000a#Gire {V: 90} grados en sentido antihorario#000000#101010\r\n" +
			"regular#2#e00000b#Vuela a la plataforma de la misión x {V: 50} cm y {V: 50} cm z {V: 50} cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010" ,
			cl = "regular#2#e000000#Enlairar#000000#101010\r\n" +
			"regular#2#e000001#Terra#000000#101010\r\n" +
			"regular#2#e000003#Volar cap amunt {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000004#Volar cap avall {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000005#Volar a l'esquerra {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000006#Volar a la dreta {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000007#Volar cap endavant {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000008#Volar cap enrere {V: 50} cm#000000#101010\r\n" +
			"regular#2#e000009#Girar {V: 90} graus en sentit horari#000000#101010\r\n" +
			"regular#2#e00000a#Gireu {V: 90} graus en sentit antihorari#000000#101010\r\n" +
			"regular#2#e00000b#Vola a la plataforma de la missió x {V: 50} cm i {V: 50} cm z {V: 50} cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010"
		},
		new langitem(){ _i = 10006, fr = "Anges et démons#2#ff6699", en = "Angel and Daemon#2#ff6699", cn = "Angel and Daemon#2#ff6699", sp = "Ángel y demonio#2#ff6699", cl = "Àngel i demoni#2#ff6699"},
		new langitem(){ _i = 10007, fr = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Tirer un projectile#f06080#f0bfff\r\n" +
			"value#2#e000006#Distance à un ennemi en cm#f06080#f0bfff\r\n" +
			"value#2#e000005#Distance à autre chose qu'un ennemi en cm#f06080#f0bfff",
			en = "regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Fire a projectile#f06080#f0bfff\r\n" +
			"value#2#e000006#Distance to an enemy in cm#f06080#f0bfff\r\n" +
			"value#2#e000005#Distance to something else than an enemy in cm#f06080#f0bfff" ,
			cn = "regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#发射炮弹#f06080#f0bfff\r\n" +
			"value#2#e000006#与敌人的距离（厘米）#f06080#f0bfff\r\n" +
			"value#2#e000005#与敌人以外东西的距离（厘米）#f06080#f0bfff",
			sp = "regular#2#e000008#motor derecha {V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Dispara un proyectil#f06080#f0bfff\r\n" +
			"value#2#e000006#Distancia a un enemigo en cm#f06080#f0bfff\r\n" +
			"value#2#e000005#Distancia a algo más que un enemigo en cm#f06080#f0bfff" ,
			cl = "regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Dispara un projectil#f06080#f0bfff\r\n" +
			"value#2#e000006#Distància a un enemic en cm#f06080#f0bfff\r\n" +
			"value#2#e000005#Distància a alguna cosa més que un enemic en cm#f06080#f0bfff"
		},
		new langitem(){ _i = 10008, fr = "Codey Rocky#2#ff6699", en = "Codey Rocky#2#ff6699", cn = "Codey Rocky#2#ff6699", sp = "Codey Rocky#2#ff6699", cl = "Codey Rocky#2#ff6699"},
		new langitem(){ _i = 10009, fr = "regular#2#e000000#Afficher {V:hello} jusqu'à fait#803350#ff6699\r\n" +
			"regular#2#e000001#Effacer l'écran#803350#ff6699\r\n" +
			"regular#2#e000002#Mettre l'indicateur {V[rouge;vert;bleu]:rouge} à la valeur de couleur {V:255}#803350#ff6699\r\n" +
			"regular#2#e000003#{V[Avancer;Reculer;Tourner à droite;Tourner à gauche]:Avancer} à la puissance {V:50} %#805020#ff974c\r\n" +
			"regular#2#e000004#Stopper le mouvement#805020#ff974c\r\n" +
			"regular#2#e000005#Roue gauche à la puissance {V:50} % et roue droite à la puissance {V:50} %#805020#ff974c\r\n" +
			"value#2#e000006#intensité lumière réfléchie#706025#e6bf4c\r\n" +
			"value#2#e000007#intensité lumière IR réfléchie#706025#e6bf4c\r\n" +
			"value#2#e000008#valeur de la couleur {V[rouge;verte;bleue]:rouge} détectée#706025#e6bf4c",
			en = "regular#2#e000000#Show {V:hello} until done#803350#ff6699\r\n" +
			"regular#2#e000001#Clear screen#803350#ff6699\r\n" +
			"regular#2#e000002#Set the indicator {V[red;green;blue]:red} with color value {V:255}#803350#ff6699\r\n" +
			"regular#2#e000003#{V[Move forward;Move backward;Turn right;Turn left]:Move forward} at power {V:50} %#805020#ff974c\r\n" +
			"regular#2#e000004#Stop motion#805020#ff974c\r\n" +
			"regular#2#e000005#Left wheel at power {V:50} % and right wheel at power {V:50} %#805020#ff974c\r\n" +
			"value#2#e000006#reflected light intensity#706025#e6bf4c\r\n" +
			"value#2#e000007#reflected infrared light intensity#706025#e6bf4c\r\n" +
			"value#2#e000008#the {V[red;green;blue]:red} color value detected#706025#e6bf4c" ,
			cn = "regular#2#e000000#显示{V:hello} 直到完成#803350#ff6699\r\n" +
			"regular#2#e000001#清除屏幕#803350#ff6699\r\n" +
			"regular#2#e000002#设置颜色指标 {V[红;绿;蓝]:红} 数值格式 {V:255}#803350#ff6699\r\n" +
			"regular#2#e000003#{V[向前移动;向后移动;向右转;向左转]:向前移动} at 行走动力 {V:50} %#805020#ff974c\r\n" +
			"regular#2#e000004#停止运动#805020#ff974c\r\n" +
			"regular#2#e000005#左侧轮子功率 {V:50} % & 右侧轮子功率 {V:50} %#805020#ff974c\r\n" +
			"value#2#e000006#反射光的强度#706025#e6bf4c\r\n" +
			"value#2#e000007#反射红外光强度#706025#e6bf4c\r\n" +
			"value#2#e000008#检测到的颜色值 {V[红;绿;蓝]:红}#706025#e6bf4c",
			sp = "regular#2#e000000#Mostrar {V: hola} hasta que termine#803350#ff6699\r\n" +
			"regular#2#e000001#Borrar pantalla#803350#ff6699\r\n" +
			"regular#2#e000002#Configure el indicador {V[rojo;verde;azul]:rojo} con valor de color {V: 255}#803350#ff6699\r\n" +
			"regular#2#e000003#{V[Avanzar;Retroceder;Girar a la derecha;Girar a la izquierda]:Avanzar} en la potencia {V: 50}%#805020#ff974c\r\n" +
			"regular#2#e000004#Detener el movimiento#805020#ff974c\r\n" +
			"regular#2#e000005#Potencia rueda izquierda {V: 50}% y potencia rueda derecha {V: 50}%#805020#ff974c\r\n" +
			"value#2#e000006#intensidad de luz reflejada#706025#e6bf4c\r\n" +
			"value#2#e000007#intensidad de luz infrarroja reflejada#706025#e6bf4c\r\n" +
			"value#2#e000008#Valor de color {V[rojo;verde;azul]:rojo} detectado#706025#e6bf4c",
			cl = "regular#2#e000000#Mostra {V: hola} fins que acabi#803350#ff6699\r\n" +
			"regular#2#e000001#Esborrar pantalla#803350#ff6699\r\n" +
			"regular#2#e000002#Configureu l'indicador {V[vermell;verd;blau]:vermell} amb valor de color {V:255}#803350#ff6699\r\n" +
			"regular#2#e000003#{V[Avançar;Retrocedir;Girar a la dreta;Gira a l'esquerra]:Avançar} a la potència {V: 50}%#805020#ff974c\r\n" +
			"regular#2#e000004#Aturar el moviment#805020#ff974c\r\n" +
			"regular#2#e000005#Potència roda esquerra {V: 50}% i potència roda dreta {V: 50}%#805020#ff974c\r\n" +
			"value#2#e000006#Intensitat de llum reflectida#706025#e6bf4c\r\n" +
			"value#2#e000007#Intensitat de llum infraroja reflectida#706025#e6bf4c\r\n" +
			"value#2#e000008#Valor de color {V[vermell;verd;blau]:vermell} detectat#706025#e6bf4c"
		},
		new langitem(){ _i = 10010, fr = "Manager#2#ffffff", en = "Manager#2#ffffff", cn = "管理#2#ffffff", sp = "Gestor#2#ffffff", cl = "Gestor#2#ffffff"},
		new langitem(){ _i = 10011, fr = "value#2#e000000#Nombre de systèmes démarrés dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000001#Démarrer des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000002#Stopper des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000004#Sélectionner les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000005#Cacher les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000006#Montrer les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
			"value#2#e000003#Nombre de systèmes dans {V[$syslist$]} entrés en contact avec {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000007#Définir le nombre d'étapes à {V:1}#202020#c0c0c0\r\n" +
			"regular#2#e000008#Définir le niveau {V:1} comme terminé#202020#c0c0c0\r\n" +
			"regular#2#e000009#Définir le défi comme perdu et afficher {V}#202020#c0c0c0\r\n" +
			"value#2#e00000a#Propriété {V[Position X;Position Y;Position Z]:Position Y} pour le système {V[$syslist$]}#202020#c0c0c0",
			en = "value#2#e000000#Number of started systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000001#Start systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000002#Stop systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000004#Select systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000005#Hide systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000006#Show systems in {V[$syslist$]}#202020#c0c0c0\r\n" +
			"value#2#e000003#Number of systems in {V[$syslist$]} that had a collision with {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000007#Set steps number to {V:1}#202020#c0c0c0\r\n" +
			"regular#2#e000008#Set level {V:1} as terminated#202020#c0c0c0\r\n" +
			"regular#2#e000009#Define the challenge as lost and display {V}#202020#c0c0c0\r\n" +
			"value#2#e00000a#Property {V[X position;Y position;Z position]:Y position} for system {V[$syslist$]}#202020#c0c0c0" ,
			cn = "value#2#e000000#启动的系统数 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000001#启动的系统 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000002#停止的系统 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000004#选择系统 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000005#隐藏系统 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000006#显示系统 {V[$syslist$]}#202020#c0c0c0\r\n" +
			"value#2#e000003#具有碰撞{V[$syslist$]}的 系统数{V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000007#设置步骤数 {V:1}#202020#c0c0c0\r\n" +
			"regular#2#e000008#设置最终等级 {V:1}#202020#c0c0c0\r\n" +
			"regular#2#e000009#定义挑战为消失或显示 {V}#202020#c0c0c0\r\n" +
			"value#2#e00000a#系统 {V[$syslist$]} 属性 {V[X 方向;Y 方向;Z 方向]:Y 方向}  #202020#c0c0c0" ,
			sp = "value#2#e000000#Número de sistemas iniciados en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000001#Iniciar sistemas en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000002#Detener sistemas en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000004#Seleccione sistemas en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000005#Ocultar sistemas en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000006#Mostrar sistemas en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"value#2#e000003#Número de sistemas en {V[$syslist$]} que tuvieron una colisión con {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000007#Establecer el número de pasos en {V: 1}#202020#c0c0c0\r\n" +
			"regular#2#e000008#Establecer el nivel {V: 1} como terminado#202020#c0c0c0\r\n" +
			"regular#2#e000009#Definir el desafío como perdido y muestre {V}#202020#c0c0c0\r\n" +
			"value#2#e00000a#Propiedad {V[posición X;posición Y;posición Z]:posición Y} para el sistema {V[$syslist$]}#202020#c0c0c0",
			cl = "value#2#e000000#Nombre de sistemes iniciats en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000001#Iniciar sistemes en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000002#Aturar sistemes en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000004#Seleccioneu sistemes en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000005#Amaga sistemes en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000006#Mostra sistemes en {V[$syslist$]}#202020#c0c0c0\r\n" +
			"value#2#e000003#Nombre de sistemes en {V[$syslist$]} que van tenir una col·lisió amb {V[$Syslist$]}#202020#c0c0c0\r\n" +
			"regular#2#e000007#Establir el número de passos en {V: 1}#202020#c0c0c0\r\n" +
			"regular#2#e000008#Establir el nivell {V: 1} com acabat#202020#c0c0c0\r\n" +
			"regular#2#e000009#Definir el desafiament com perdut i mostri {V}#202020#c0c0c0\r\n" +
			"value#2#e00000a#Propietat {V[posició X;posició I;posició Z]:posició I} per al sistema {V[$Syslist$]}#202020#c0c0c0",
		},
		new langitem(){ _i = 10012, fr = "minibot#2#ff6699", en = "minibot#2#ff6699", cn = "minibot#2#ff6699", sp = "minibot#2#ff6699", cl = "Minibot#2#ff6699"},
		new langitem(){ _i = 10013, fr = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Couleur R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000000#Détecteur proximité#706025#e6bf4c",
			en = "regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Color R{V:100}% G{V:0}% B{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000000#Proximity sensor#706025#e6bf4c" ,
			cn = "regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#颜色 红{V:100}% 绿{V:0}% 蓝{V:0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000000#接近传感器#706025#e6bf4c",
			sp = "regular#2#e000008#Motor derecha{V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Color R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000000#Sensor de proximidad#706025#e6bf4c" ,
			cl = "regular#2#e000008#Motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000009#Color R {V: 100}% G {V: 0}% B {V: 0}%#f06080#f0bfff\r\n" +
			"bvalue#2#e000000#Sensor de proximitat#706025#e6bf4c"
		},
		new langitem(){ _i = 10014, fr = "Dash#2#ff6699", en = "Dash#2#ff6699", cn = "Dash#2#ff6699", sp = "Dash#2#ff6699", cl = "Dash#2#ff6699"},
		new langitem(){ _i = 10015, fr = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Tourner la tête à {V:0} degrés#f06080#f0bfff\r\n" +
			"regular#2#e000006#Afficher oeil {V:7}#f06080#f0bfff\r\n" +
			"value#2#e000000#Distance capteur en cm#706025#e6bf4c",
			en = "regular#2#e000008#Right mot. {V:100}% and Left. mot. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Turn head {V:0} degrees#f06080#f0bfff\r\n" +
			"regular#2#e000006#Show eye {V:7}#f06080#f0bfff\r\n" +
			"value#2#e000000#Sensor distance in cm#706025#e6bf4c",
			cn = "regular#2#e000008#右侧电机. {V:100}% & 左侧电机. {V:100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#转向 {V:0} 度#f06080#f0bfff\r\n" +
			"regular#2#e000006#显示 {V:7}#f06080#f0bfff\r\n" +
			"value#2#e000000#距离传感器（检测单位为厘米）#706025#e6bf4c" ,
			sp = "regular#2#e000008#motor derecha {V: 100}% y motor izquierda {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Gire la cabeza {V: 0} grados#f06080#f0bfff\r\n" +
			"regular#2#e000006#Mostrar ojo {V: 7}#f06080#f0bfff\r\n" +
			"value#2#e000000#Distancia del sensor en cm#706025#e6bf4c" ,
			cl = "regular#2#e000008#motor dreta {V: 100}% i motor esquerra {V: 100}%#f06080#f0bfff\r\n" +
			"regular#2#e000007#Gireu el cap {V: 0} graus#f06080#f0bfff\r\n" +
			"regular#2#e000006#Mostrar ull {V: 7}#f06080#f0bfff\r\n" +
			"value#2#e000000#Distància de el sensor en cm#706025#e6bf4c"
		}
	};


}
