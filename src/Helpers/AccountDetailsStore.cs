/*
 * Keeps two process-wide token strings, each in its own singleton created once when the class
 * initializes. The private constructors stop other instances, so every caller of Instance shares
 * the same object. Token and WebApiHostToken stay null until something sets them.
 */
namespace DalvoVel.Helpers
{
    public sealed class AccountDetailsStore
    {
        private static readonly AccountDetailsStore instance = new AccountDetailsStore();
        private AccountDetailsStore() { }

        public static AccountDetailsStore Instance
        {
            get {
               
                return instance;
            }
        }

        public string Token { get; set; }
    }

    public sealed class WebApiHostAccountDetailsStore
    {
        private static readonly WebApiHostAccountDetailsStore instance = new WebApiHostAccountDetailsStore();
        private WebApiHostAccountDetailsStore() { }

        public static WebApiHostAccountDetailsStore Instance
        {
            get
            {

                return instance;
            }
        }

        public string WebApiHostToken { get; set; }
    }
}
