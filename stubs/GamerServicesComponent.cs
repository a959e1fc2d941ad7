// Stand-in for the Xbox 360 gamer services component in the game loop. It brings the controller
// stand-in with it and hands finished Guide requests back to the game on the game's own thread.
using Stubs;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
            VirtualController.Attach();
        }

        public override void Update(GameTime gameTime)
        {
            VirtualController.Update();
            Guide.Update();
            base.Update(gameTime);
        }
    }
}
