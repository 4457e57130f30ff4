/// <summary>
/// Typing guard of MenuController: menus leave the selection and clicks alone while the player is
/// typing into one of the menu's input fields.
/// </summary>
public partial class MenuController
{
    public bool IFTyping()
    {
        if (checkIF != null && checkIF.isFocused)
            return true;
        if (inputFields != null)
            foreach (UnityEngine.UI.InputField field in inputFields)
                if (field != null && field.isFocused)
                    return true;
        if (inputFieldTMPs != null)
            foreach (TMPro.TMP_InputField field in inputFieldTMPs)
                if (field != null && field.isFocused)
                    return true;
        return false;
    }
}
