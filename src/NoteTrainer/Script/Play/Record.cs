/*
 * Scores one play. Record counts combo and earned points per judgement and keeps the running
 * totals in a ScoreBase, and GetScoreBase returns a copy. ScoreBase holds the song name, score,
 * accuracy, best combo and count per judgement.
 */
using System;

namespace Lordetra.UserRecord
{
    public class Record
    {
        // 판정별 점수 비율
        private static readonly double[] judgeRates = { 1, 0.8, 0.5, 0.2, 0 };

        /// <summary>
        /// Forwards to the score so the name is stored in one place.
        /// </summary>
        public string rootFileName { get => noteScore.rootFileName; set => noteScore.rootFileName = value; }
        public int Combo { get; private set; }
        public ScoreBase noteScore { get; } = new ScoreBase();

        #region Local Variable
        private readonly JUDGE cutJudge;
        private readonly int maxCombo;
        private double earned;
        private int judgeCount;
        #endregion

        /// <summary>
        /// maxCombo is the score's denominator; cutJudge is the first judgement that breaks the
        /// combo.
        /// </summary>
        public Record(JUDGE cutJudge, int noteCount, int maxCombo, int jenihunCardCount)
        {
            this.cutJudge = cutJudge;
            this.maxCombo = maxCombo;
            noteScore.jenihunCardCount = jenihunCardCount;
        }

        public void AddJudge(JUDGE judge, JUDGE recordJudge)
        {
            // Judgements better than cutJudge keep the combo and earn their rate. With cutJudge
            // Bad, Perfect, Great and Good continue the combo, while Bad and Miss reset it.
            if (judge < cutJudge)
            {
                Combo++;
                noteScore.maxCombo = Math.Max(noteScore.maxCombo, Combo);
                earned += judgeRates[(int)judge];
            }
            else
            {
                Combo = 0;
            }

            // recordJudge decides which count goes up, separate from the judgement used for combo;
            // None counts nothing.
            if (recordJudge != JUDGE.None)
            {
                noteScore.judges[(int)recordJudge]++;
            }

            judgeCount++;
            // Earning full marks on every combo unit gives 1,000,000. With maxCombo 500 and 400
            // earned, the score is 800000.
            noteScore.score = (int)Math.Round(1000000 * earned / maxCombo);
            // Average rate of the judgements so far. A Perfect then a Great gives (1 + 0.8) / 2 ×
            // 100 = 90.
            noteScore.rate = (float)(earned / judgeCount * 100);
        }

        public ScoreBase GetScoreBase()
        {
            // Returns a copy so later judgements don't change a score already handed out.
            ScoreBase copy = new ScoreBase();
            copy.Setup(noteScore);
            return copy;
        }
    }

    [Serializable]
    public class ScoreBase
    {
        public string rootFileName;
        public int score;
        public float rate;
        public int maxCombo;
        /// <summary>
        /// One slot per judgement from Perfect to Miss.
        /// </summary>
        public int[] judges = new int[(int)JUDGE.TYPE_MAX];
        public int jenihunCardCount;

        public void Setup(ScoreBase other)
        {
            rootFileName = other.rootFileName;
            score = other.score;
            rate = other.rate;
            maxCombo = other.maxCombo;
            // Clone gives the copy its own array.
            judges = (int[])other.judges.Clone();
            jenihunCardCount = other.jenihunCardCount;
        }
    }
}
