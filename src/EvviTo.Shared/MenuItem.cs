/*
 * Pairs a menu label with the ApplicationPath it opens; both are fixed at construction.
 */
namespace EvviTo.Shared
{
    public class MenuItem
    {
        public MenuItem(string displayText, ApplicationPath path)
        {
            Path = path;
            DisplayText = displayText;
        }

        public string DisplayText { get; }

        public ApplicationPath Path { get; }
    }
}
