/// <summary>
/// Enumerations shared by the play, edit and record code; several are used as array indexes.
/// </summary>
public enum MODE { Easy, Normal, Hard, Minsu }
public enum KEY { Key4, Key6 }
public enum NOTE { Single, Long }
/// <summary>
/// None is -1 so that Perfect to Miss index 0 to 4. TYPE_MAX (5) sizes ScoreBase.judges, and Record
/// compares values by this order.
/// </summary>
public enum JUDGE { None = -1, Perfect, Great, Good, Bad, Miss, TYPE_MAX }
public enum GAMEMODE { OFF, AUTO, PLUS }
public enum PATTERN { NORMAL, MIRROR, RANDOM }
public enum SKIN_ID { Default, RANDOM }
public enum CARD { None, NoobPro }
public enum ARCHIVEMENT { HideOnLordetra }
public enum SCORE_RANK { None, OkayBad }
public enum MUSIC_CATEGORY { None, Original }
public enum STORY_CATEGORY { DontShow, Story }
