/// <summary>
/// Callback for a yes/no dialog; yes is true when yes was chosen.
/// </summary>
public delegate void DialogYesNoResult(bool yes);
