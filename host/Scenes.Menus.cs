/*
 * Builds the menu scenes in code. RegisterMenus hands each builder to Engine.RegisterScene under a
 * scene name. When a builder runs, it creates a canvas, the scene's manager components and their
 * labels and buttons through the shared Add, Object, Label, Button and Listen helpers. Buttons are
 * wired by passing a target component, a method name as a string and an argument. The Experiences
 * array drives the experience buttons of both main menus, the tabs of the controls pages and the
 * text chosen in ControlsPanel.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Genome3D.Host
{
    // The start, the roots and the menus: DownloadDiseaseSearchFiles_GV, Root_GV, MainMenu_GV, Controls_GV, About_GV,
    // Credits_GV, and the older Root and MainMenu.
    static partial class Scenes
    {
        /// <summary>
        /// The order of these four types is shared by the experience buttons, the Controls tabs and
        /// the texts array in ControlsPanel.
        /// </summary>
        static readonly string[] Experiences = { "VR", "2D", "Mobile", "AR" };

        /// <summary>
        /// Only registers the builders and runs none of them; About_GV and Credits_GV are lambdas
        /// because Page needs a title and a text, unlike the parameterless builders.
        /// </summary>
        static void RegisterMenus()
        {
            Engine.RegisterScene("DownloadDiseaseSearchFiles_GV", DownloadDiseaseSearchFiles_GV);
            Engine.RegisterScene("Root_GV", Root_GV);
            Engine.RegisterScene("Root", Root);
            Engine.RegisterScene("MainMenu_GV", MainMenu_GV);
            Engine.RegisterScene("MainMenu", MainMenu);
            Engine.RegisterScene("Controls_GV", Controls_GV);
            Engine.RegisterScene("About_GV", () => Page("About", "Genome3D: a viewer of 3D genome models, their genes and annotations. <link=\"https://3dgv.example/\">3dgv.example</link>"));
            Engine.RegisterScene("Credits_GV", () => Page("Credits", "Genome3D team."));
        }

        static void DownloadDiseaseSearchFiles_GV()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            // The component gets an Output label and a progress bar, both placed under the canvas
            // rather than under the component.
            DownloadDiseaseSearchFiles_GV download = Add<DownloadDiseaseSearchFiles_GV>("DownloadDiseaseSearchFiles");
            download.Output = Label("Output", canvas);
            download.ProgressBarElement = ProgressBar(canvas);
        }

        /// <summary>
        /// Creates four text labels and an image as children of the bar, stores each in the bar's
        /// fields and returns the bar for the caller to keep.
        /// </summary>
        static ProgressBarElement ProgressBar(Component parent)
        {
            ProgressBarElement bar = Add<ProgressBarElement>("ProgressBar", parent);
            bar.Heading = Label("Heading", bar);
            bar.Detail = Label("Detail", bar);
            bar.Fraction = Label("Fraction", bar);
            bar.Percentage = Label("Percentage", bar);
            bar.Guage = Add<Image>("Guage", bar);
            return bar;
        }

        static void Root_GV()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            RootManager_GV root = Add<RootManager_GV>("RootManager");
            // UI_Functions_GV goes on the RootManager's own object, not on a new one.
            root.gameObject.AddComponent<UI_Functions_GV>();
            root.version = Label("Version", canvas);
        }

        static void Root()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            // The older root has the same canvas and version label but no UI_Functions_GV.
            Add<RootManager>("RootManager").version = Label("Version", canvas);
        }

        static void MainMenu_GV()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            // One object carries both UI_Functions_GV and SceneManager_GV; the buttons below use
            // LoadScene for Controls, About and Credits and OpenScene for the other scenes.
            GameObject functions = Object("UI_Functions");
            UI_Functions_GV ui = functions.AddComponent<UI_Functions_GV>();
            SceneManager_GV scenes = functions.AddComponent<SceneManager_GV>();
            LoadingTransition_GV transition = Add<LoadingTransition_GV>("LoadingTransition");
            // The experience buttons start this transition, and its container holds the Loading...
            // message.
            transition.Container = Message("Container", transition, "Loading...");

            MainMenu_GV menu = Add<MainMenu_GV>("MainMenu", canvas);
            menu.Version = Label("Version", menu);
            Transform experience = Object("Experience", menu).transform;
            // Each experience, for example "AR", gets a button under Experience with three actions
            // added in this order: SetExperienceType("AR") on the menu, StartTransition, then
            // OpenScene("GenomeViewer"). The button objects are kept in MainButtons in Experiences
            // order.
            menu.MainButtons = Experiences.Select(type =>
            {
                Button button = Button(type, experience, menu, "SetExperienceType", type);
                Listen(button, transition, "StartTransition");
                return Listen(button, ui, "OpenScene", "GenomeViewer").gameObject;
            }).ToArray();
            Button("Controls", menu, scenes, "LoadScene", "Controls");
            Button("Database", menu, ui, "OpenScene", "Database");
            Button("Cache Manager", menu, ui, "OpenScene", "CacheManager");
            Button("Development", menu, ui, "OpenScene", "Development");
            Button("About", menu, scenes, "LoadScene", "About");
            Button("Credits", menu, scenes, "LoadScene", "Credits");
            Button("Quit", menu, ui, "QuitApp");

            // The privacy panel sits on the canvas beside the menu, and its Accept and Decline
            // buttons call SubmitAgreement and DeclineAgreement on PrivacyPolicy_GV.
            PrivacyPolicy_GV privacy = Add<PrivacyPolicy_GV>("PrivacyPolicy", canvas);
            privacy.PrivacyPolicyPanel = Object("PrivacyPolicyPanel", privacy);
            Label("Text", privacy.PrivacyPolicyPanel.transform, "Genome3D keeps its data on this device. Do you accept the privacy policy?");
            Button("Accept", privacy.PrivacyPolicyPanel.transform, privacy, "SubmitAgreement");
            Button("Decline", privacy.PrivacyPolicyPanel.transform, privacy, "DeclineAgreement");
        }

        static void MainMenu()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            UI_Functions ui = Add<UI_Functions>("UI_Functions");
            MainMenu menu = Add<MainMenu>("MainMenu", canvas);
            Transform experience = Object("Experience", menu).transform;
            // In the older menu, each experience button sets the type and then opens "Development
            // (Scene)_GV" through OpenSceneTransition, with no separate transition object.
            menu.MainButtons = Experiences.Select(type =>
                Listen(Button(type, experience, menu, "SetExperienceType", type), ui, "OpenSceneTransition", "Development (Scene)_GV").gameObject).ToArray();

            // Created inactive under the canvas rather than the menu; the Controls button shows it
            // with SetActive(true) and its Back button hides it again, so no scene is loaded.
            GameObject controls = Object("Controls", canvas, false);
            Button("Controls", menu, controls, "SetActive", true);
            Button("Database", menu, ui, "OpenScene", "Database (Scene)");
            Button("Cache Manager", menu, ui, "OpenScene", "CacheManager (Demo)");
            Button("Quit", menu, ui, "QuitApp");
            // Each button sounds and lights up under the pointer
            Sounds(menu.gameObject);
            // Runs after every menu button exists, so it reaches the experience buttons and the
            // four below them, but not the controls panel's buttons, which sit outside the menu.
            // On hover, a label goes from white (1,1,1) to (1,0.8,0).
            foreach (Button button in menu.GetComponentsInChildren<Button>())
            {
                HoverSound(button);
                ButtonTextEffect effect = button.gameObject.AddComponent<ButtonTextEffect>();
                effect.label = button.GetComponentInChildren<Text>();
                effect.hoverOn_color = new Color(1f, 0.8f, 0f);
                effect.hoverOff_color = new Color(1f, 1f, 1f);
            }
            // The menu's music, kept from scene to scene (the viewer plays its own), and the voice at start
            MusicManager music = Add<MusicManager>("Music");
            music.audioSource = music.gameObject.AddComponent<AudioSource>();
            // Only "MainMenu" is given a clip; the "Development (Scene)_GV" entry leaves audio
            // unset.
            music.SceneAudioDict = new List<MusicManager.SceneAudio> { new MusicManager.SceneAudio { scene = "MainMenu", audio = Clip("Menu Music") }, new MusicManager.SceneAudio { scene = "Development (Scene)_GV" } };
            PlayStartVoice voice = Add<PlayStartVoice>("Voice");
            // PlayStartVoice gets an AudioSource on its own object along with the two intro clips.
            voice.gameObject.AddComponent<AudioSource>();
            voice.intro1 = Clip("Intro 1");
            voice.intro2 = Clip("Intro 2");

            // The TutorialMenu is placed on the controls object itself, and its four tab buttons
            // call enableControls with their type name.
            TutorialMenu tutorial = controls.AddComponent<TutorialMenu>();
            Transform buttons = Object("Buttons", controls.transform).transform;
            Transform panels = Object("Panels", controls.transform).transform;
            tutorial.controlsVR_btn = Button("VR", buttons, tutorial, "enableControls", "VR").gameObject;
            tutorial.controls2D_btn = Button("2D", buttons, tutorial, "enableControls", "2D").gameObject;
            tutorial.controlsMobile_btn = Button("Mobile", buttons, tutorial, "enableControls", "Mobile").gameObject;
            tutorial.controlsAR_btn = Button("AR", buttons, tutorial, "enableControls", "AR").gameObject;
            // Of the four panels, only 2D starts visible, which matches the tab shown first.
            tutorial.controlsVR = ControlsPanel("VR", panels, false);
            tutorial.controls2D = ControlsPanel("2D", panels, true);
            tutorial.controlsMobile = ControlsPanel("Mobile", panels, false);
            tutorial.controlsAR = ControlsPanel("AR", panels, false);
            Button("Back", controls.transform, controls, "SetActive", false);
        }

        static void Controls_GV()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            SceneManager_GV scenes = Add<SceneManager_GV>("SceneManager");
            TutorialMenu_GV tutorial = Add<TutorialMenu_GV>("Controls", canvas);
            tutorial.ButtonsContainer = Object("Buttons", tutorial);
            tutorial.PanelsContainer = Object("Panels", tutorial);
            foreach (string type in Experiences)
            {
                // The button is created with no target; Listen then adds EnablePanel with the
                // button itself as argument, which can only be passed once the button exists.
                Button button = Button(type, tutorial.ButtonsContainer.transform, null, null);
                Listen(button, tutorial, "EnablePanel", button);
                // Panels are made in step with the buttons in Experiences order, and only the 2D
                // panel starts active.
                ControlsPanel(type, tutorial.PanelsContainer.transform, type == "2D");
            }
            // Back returns through SceneManager_GV.LoadScene("MainMenu").
            Button("Back", canvas, scenes, "LoadScene", "MainMenu");
        }

        // The controls page of one experience
        static GameObject ControlsPanel(string type, Component parent, bool active)
        {
            string[] texts =
            {
                "VR: the touchpad moves you, the pointer keeps a region.",
                "2D: W A S D or the arrow keys move you, Shift goes faster, the mouse looks around, Space locks the view.",
                "Mobile: the joystick moves you, dragging looks around, pinching zooms.",
                "AR: touch the floor to place the model, then walk around it."
            };
            GameObject panel = Object(type, parent, active);
            // The text is chosen by the type's position in Experiences, so both arrays must keep
            // the same order. For example, "Mobile" is index 2 and gets the joystick text; a type
            // not in Experiences gives -1 and throws IndexOutOfRangeException.
            Label("Text", panel.transform, texts[Array.IndexOf(Experiences, type)]);
            return panel;
        }

        // About_GV and Credits_GV: a page, whose links open in the browser, with its way back
        static void Page(string title, string text)
        {
            Canvas canvas = Add<Canvas>("Canvas");
            SceneManager_GV scenes = Add<SceneManager_GV>("SceneManager");
            // The text object is named after the title, and LinkOpener is added to the same object
            // so it works on this TextMeshProUGUI's text.
            TextMeshProUGUI page = Add<TextMeshProUGUI>(title, canvas);
            page.text = text;
            page.gameObject.AddComponent<LinkOpener>();
            Button("Back", canvas, scenes, "LoadScene", "MainMenu");
        }
    }
}
