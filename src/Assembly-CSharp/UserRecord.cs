/*
 * Keeps high scores in a dictionary keyed by song, mode and plus flag, and returns a default
 * record for any combination not stored.
 */
using System.Collections.Generic;

public class UserRecord
{
    // 키: "곡_모드_플러스여부"
    public Dictionary<string, HighScoreData> highScores = new Dictionary<string, HighScoreData>();

    public HighScoreData GetHighScore(string rootFileName, MODE mode, bool isPlus)
    {
        // The key joins the parts with underscores, and the bool prints as True or False, for
        // example "song_Hard_False".
        if (highScores.TryGetValue($"{rootFileName}_{mode}_{isPlus}", out HighScoreData data)) return data;
        // A missing entry gives a new record with rank None, which is not added to the dictionary.
        return new HighScoreData { rank = SCORE_RANK.None };
    }
}

public class HighScoreData
{
    public SCORE_RANK rank;
}

namespace Lordetra.UserRecord
{
    public class LastSelectedMusic
    {
        public string musicName;
        public MODE mode;
    }
}
