namespace Genome3D.Host
{
    // One builder per scene name that the code loads, doing what Unity's scene file does.
    static class Scenes
    {
        public static void Register()
        {
        }
    }
}
