/*
 * Passes passwords through unchanged in both directions: Encrypt and Decrypt each return their
 * argument exactly as given.
 */
namespace CalculationServer
{
    class Password
    {
        public static string Encrypt(string password)
        {
            return password;
        }

        public static string Decrypt(string password)
        {
            return password;
        }
    }
}
