/*
 * Reports whether the current Windows identity is in the built-in Administrators role, answering
 * false if the check throws.
 */
namespace NSClassRegister
{
    using System.Security.Principal;

    class CheckSecurity
    {
        //Проверяет, запущена ли программа с правами администратора
        public static bool IsRunAsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }
    }
}
