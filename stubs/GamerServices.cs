// Stand-in for the console's gamer services (Microsoft.Xna.Framework.GamerServices), which MonoGame
// lacks and no package serves. This host has no system guide, so it never shows. IsTrialMode is the
// console's purchase check and stays in force: it answers trial, and only a test sets it otherwise.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool IsTrialMode { get; private set; } = true;
    }
}
