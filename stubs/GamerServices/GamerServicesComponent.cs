// Stand-in for the Xbox LIVE sign-in and marketplace services: the component the game registers.
// There is no LIVE service here; the sign-in and marketplace state lives in Gamer and Guide.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component that keeps the gamer services running; here it only joins the game's components.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
