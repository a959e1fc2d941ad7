// Stand-in for the Xbox 360 sign-in service: nobody is signed in, so every pad's gamer is null.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();

        public string Gamertag;
    }

    public class SignedInGamer : Gamer
    {
        public GamerPrivileges Privileges = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent;
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }
}
