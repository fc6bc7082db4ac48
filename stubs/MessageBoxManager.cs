// Stand-in: the real MessageBoxManager renames MessageBox buttons through a Windows hook,
// which Mono does not have, so here it does nothing.
namespace System.Windows.Forms
{
    public static class MessageBoxManager
    {
        public static void Register() { }
        public static void Unregister() { }
    }
}
