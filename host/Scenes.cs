using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Genome3D.Host
{
    // One builder per scene name that the code loads, doing what Unity's scene file does: the objects, components,
    // inspector values, listeners and prefab templates that the scene's code looks up. A file per group of scenes.
    static partial class Scenes
    {
        public static void Register()
        {
            RegisterMenus();
            RegisterDatabases();
            RegisterDevelopment();
            RegisterViewer();
        }

        // An object under a parent (none: a root of the scene)
        static GameObject Object(string name, Component parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent == null ? null : parent.transform);
            go.SetActive(active);
            return go;
        }

        // An object carrying one component
        static T Add<T>(string name, Component parent = null) where T : Component => Object(name, parent).AddComponent<T>();

        static T Add<T>(string name, GameObject parent) where T : Component => Add<T>(name, parent.transform);

        static Text Label(string name, Component parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        // A button whose onClick calls target's method, with the inspector's one constant argument if given
        static Button Button(string name, Component parent, Object target, string method, object argument = null)
        {
            Button button = Add<Button>(name, parent);
            Label("Text", button, name);
            if (target != null)
                Listen(button, target, method, argument);
            return button;
        }

        static Button Listen(Button button, Object target, string method, object argument = null)
        {
            if (argument == null)
                button.onClick.AddPersistentListener(target, method);
            else
                button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        // The loading panel (LoadingManager) of the viewers
        static LoadingManager Loading()
        {
            LoadingManager loading = Add<LoadingManager>("Loading");
            loading.container = Add<Animator>("Container", loading).gameObject;
            loading.heading = Label("Heading", loading.container.transform);
            loading.message = Label("Message", loading.container.transform);
            loading.percentTxt = Label("Percent", loading.container.transform);
            loading.guage = Add<Image>("Guage", loading.container).gameObject;
            return loading;
        }

        // The log console (LogSystem), which stays active for LogSystem.Instance; its screen (the text blocks in a
        // scroll view, the whole log and the running line) may start hidden
        static LogSystem LogConsole(Component parent, bool shown = true)
        {
            LogSystem log = Add<LogSystem>("Log", parent);
            GameObject console = Object("Console", log, shown);
            log.scrollRect = console.AddComponent<ScrollRect>();
            log.container = Object("Logs", console.transform);
            log.log_prefab = Prefab(Add<Text>("Text").gameObject);
            log.log = Label("Full", console.transform);
            log.logLine = Label("Line", console.transform);
            return log;
        }

        // The log console's buttons: copy the whole log, clear it
        static GameObject LogMenu(LogSystem log)
        {
            GameObject menu = Object("Menu", log);
            Button("Copy", menu.transform, log, "Copy");
            Button("Clear", menu.transform, log, "Clear");
            return menu;
        }

        // A blank placeholder of a sound or a piece of music (a second long)
        static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        // The sounds of a menu (SoundManager, on the object GB_HighlightSound and GB_ButtonManager find as "MainMenu"), and a
        // button's hover sound
        static SoundManager Sounds(GameObject menu)
        {
            SoundManager sounds = menu.AddComponent<SoundManager>();
            sounds.itemHighlightSound = Clip("Item Highlight");
            sounds.pressButtonSound = Clip("Press");
            sounds.menuHighlightSound = Clip("Menu Highlight");
            sounds.previousSectionSound = Clip("Back");
            return sounds;
        }

        static void HoverSound(Button button) => button.gameObject.AddComponent<GB_HighlightSound>().clip_id = 2;

        // A message shown when the code turns it on
        static GameObject Message(string name, Component parent, string text, bool active = false)
        {
            GameObject message = Object(name, parent, active);
            Label("Text", message.transform, text);
            return message;
        }

        static Material Paint(Color color) => new Material(Shader.Find("Standard")) { color = color };

        // A template drawn as a mesh (a model, a gene, an annotation, a hover mesh)
        static GameObject MeshPrefab(string name, params Type[] components) =>
            Prefab(new GameObject(name, new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(components).ToArray()));

        // A number pad for an input field: its keys append their digit, delete the last one, or clear it
        static NumberPadManager NumberPad(InputField field, string name, Component parent)
        {
            NumberPadManager pad = Add<NumberPadManager>(name, parent);
            pad.inputField = field;
            foreach (char key in "1234567890")
                Button(key.ToString(), pad, pad, "UpdateInputField", key.ToString());
            Button("Delete", pad, pad, "DeleteTextField");
            Button("Clear", pad, pad, "ClearTextField");
            return pad;
        }

        // The form that mails a screenshot through the server (EmailManagerForm with EmailManager_GV)
        static void ShareForm(EmailManagerForm form)
        {
            form.EmailManager = form.gameObject.AddComponent<EmailManager_GV>();
            form.Form_Container = Object("Form", form);
            form.File_InputField = Add<InputField>("File", form.Form_Container);
            form.Email_InputField = Add<InputField>("Email", form.Form_Container);
            form.Email_InputField.onValueChanged.AddPersistentListener(form, "CheckValidateForm");
            form.Submit_Button = Button("Send", form.Form_Container.transform, form, "Submit");
            form.Message_Container = Message("Message", form, "The screenshot is on its way.");
        }

        // DatabaseManager with the managers of the database on disk: models, annotations (GB_BEDManager), genes (GB_SequenceManager)
        static DatabaseManager Databases(LogSystem log)
        {
            DatabaseManager manager = Add<DatabaseManager>("DatabaseManager");
            manager.ModelsManager = manager.gameObject.AddComponent<GB_ModelDatabase>();
            manager.AnnotationsManager = manager.gameObject.AddComponent<GB_BEDManager>();
            manager.AnnotationsManager.LogSystem = log;
            manager.GenesManager = manager.gameObject.AddComponent<GB_SequenceManager>();
            return manager;
        }

        // A prefab asset: out of the scene, only cloned
        static GameObject Prefab(GameObject go) => Engine.MakePrefab(go);
    }
}
