namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// Each method returns the property name that the binding framework uses for the matching
    /// custom binding on TalsaTixInputField.
    /// </summary>
    public static class TalsaTixInputFieldExtension
    {
        public static string BindError(this TalsaTixInputField field)
        {
            return "error";
        }

        public static string BindDate(this TalsaTixInputField field)
        {
            return "date";
        }

        public static string BindSelector(this TalsaTixInputField field)
        {
            return "Selector";
        }

        public static string BindActionIcon(this TalsaTixInputField field)
        {
            return "ActionIcon";
        }

        public static string BindText(this TalsaTixInputField field)
        {
            return "Text";
        }

        public static string BindFocus(this TalsaTixInputField field)
        {
            return "Focus";
        }
    }
}
