namespace LordaTra
{
    // Holds the password that encrypts configuration files and is sent in Write Config messages
    // NOTE: No WPF types here, so that configuration files can be tested without WPF
    public static class Password
    {
        private static string currentPassword = "";

        public static string GetCurrentPassword()
        {
            return currentPassword;
        }

        public static void SetCurrentPassword(string password)
        {
            currentPassword = password;
        }
    }
}
