/// <summary>
/// Flag environments; Forest and Underwater can combine, with value 3 meaning both.
/// </summary>
[System.Flags]
public enum LevelEnvironment { Forest = 1, Underwater = 2 }
