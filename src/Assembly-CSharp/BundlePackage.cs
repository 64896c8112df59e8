/*
 * Static game-wide state that the play and edit scripts read and write directly: the player's
 * choices, equipped options, key bindings, records, achievements and gear resources. Each holder
 * is created once at type load, and all scenes share it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BundlePackage
{
    /// <summary>
    /// NoteGenerator reads selectedBundle from here, and Music.CalculateSize reads UserSpeed.
    /// </summary>
    public static User user = new User();
    public static Closet closet = new Closet();
    public static Setting setting = new Setting();
    public static UserRecord userRecord = new UserRecord();
    public static Archivement archivement = new Archivement();
    public static ResourceBundle resourceBundle = new ResourceBundle();
}

public class User
{
    public const float MIN_USER_SPEED = 1;
    public const float MAX_USER_SPEED = 10;
    public static float NoteSyncHeight;

    public bool isStoryMode;
    /// <summary>
    /// The default speed 3 gives Music.CalculateSize 250 × 3 / 1000 = 0.75 pixels per ms.
    /// </summary>
    public float UserSpeed { get; set; } = 3;
    public MusicBundle selectedBundle;

    // 카게(랭크 달성곡) 제외 여부
    public bool isExceptKagae;
    public bool isExceptKagaePlus;

    /// <summary>
    /// Picks the flag for plus mode or for the normal mode.
    /// </summary>
    public bool GetExceptKagae(bool isPlus)
    {
        return isPlus ? isExceptKagaePlus : isExceptKagae;
    }
}

public class Closet
{
    public SKIN_ID skinID;
    /// <summary>
    /// Starts with Default, so GetRandomHaveSkin has a skin to pick before any others are added.
    /// </summary>
    public SKIN_ID[] haveSkins = { SKIN_ID.Default };
    public PATTERN pattern = PATTERN.NORMAL;
    public GAMEMODE gameMode = GAMEMODE.OFF;
    public bool isShowRate;
    public List<CARD> jenihunCard = new List<CARD>();
    /// <summary>
    /// Empty by default, so IsEquipMode returns false for every mode until modes are equipped.
    /// </summary>
    public MODE[] equipModes = new MODE[0];

    public bool isPlusMode => gameMode == GAMEMODE.PLUS;

    public SKIN_ID GetRandomHaveSkin()
    {
        return haveSkins.GetRandom();
    }

    public bool IsEquipMode(MODE mode)
    {
        return equipModes.Contains(mode);
    }
}

public class Setting
{
    private readonly KeyCode[] keys4 = { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };
    private readonly KeyCode[] keys6 = { KeyCode.S, KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K, KeyCode.L };

    public float hitVolume = 1;

    /// <summary>
    /// Any value other than Key4 uses the six-key table. An index past the table's end throws.
    /// </summary>
    public KeyCode GetKey(KEY key, int index)
    {
        return key == KEY.Key4 ? keys4[index] : keys6[index];
    }
}

public class ResourceBundle
{
    public GearBundle[] gearBundles;

    public GearBundle GetGearBundle(SKIN_ID id)
    {
        // First throws when no gear bundle has the id, and throws ArgumentNullException while
        // gearBundles is unassigned.
        return gearBundles.First(bundle => bundle.gearID == id);
    }
}

public class Archivement
{
    /// <summary>
    /// A set, so clearing the same achievement twice stores it once.
    /// </summary>
    public HashSet<ARCHIVEMENT> clears = new HashSet<ARCHIVEMENT>();

    public void OnCheck(ARCHIVEMENT archivement, bool isClear)
    {
        // Only ever adds; a false result never removes an earlier clear.
        if (isClear) clears.Add(archivement);
    }
}
