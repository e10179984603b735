/// <summary>
/// What the ready popup closes with.
/// </summary>
public enum READY_RESULT { PLAY, CLOSE }
