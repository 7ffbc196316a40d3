/// <summary>
/// YesNo shows two buttons, OK shows one.
/// </summary>
public enum DialogType
{
    YesNo,
    OK
}
