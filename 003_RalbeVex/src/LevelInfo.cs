/*
 * Describes one level: its letter sequence, id, pack and chapter, step and time limits, star score
 * thresholds, allowed candies, material positions and machine layout. The letters are held twice,
 * as a char array and as a string, and each constructor or setter rebuilds one from the other so
 * both hold the same sequence.
 */
using System.Collections.Generic;
using System.Linq;

//-------------------------------------------------------------------
public class LevelInfo {
    //关卡信息: 字母队列，目标阈值，步数，时间

    public int levelID;//最关键的
    public int packID;//这样服务器配对起来就很清楚了
    public string chapterID;

    /// <summary>
    /// Maps star count to score; key 3 must be present, since the full constructor reads it as
    /// fullScore and would throw otherwise.
    /// </summary>
    public Dictionary<int, int> starsAndScores;
    public int fullScore;

    public LevelDifficulty difficulty;
    public int tryTimesTag;
    public Dictionary<string, bool> allowedCandys;//列出了允许出现的物品
    public Dictionary<string, string> matPos;//坐标位置输入 material位置
    //key=Vector2.x,y
    public Dictionary<string, List<string>> machines;//只有定义机关分布
    public List<string> candyList;

    /// <summary>
    /// -1 is kept when no limit is passed in through the full constructor.
    /// </summary>
    public int limitSteps = -1;
    public int limitTime = -1;

    private char[] letters;
    private string queue;

    /// <summary>
    /// Builds queue by appending each char, so {'c','a','t'} gives "cat"; the caller's array itself
    /// is stored, not a copy.
    /// </summary>
    public LevelInfo(char[] letters) {
        queue = string.Empty;
        this.letters = letters;
        for (int i = 0; i < letters.Length; i++) {
            queue += letters[i].ToString();
        }
    }

    public LevelInfo(string queue) {
        this.queue = queue;
        letters = queue.ToCharArray();
    }

    public LevelInfo(string wordBox, int difficulty, int levelID, int tryTimesTag, int packID, string chapterID, int limitSteps, int limitTime,
        Dictionary<int, int> starsAndScores, Dictionary<string, bool> candys, Dictionary<string, string> matPos, Dictionary<string, List<string>> machines) {
        // Goes through the Queue setter so letters is filled from the same string.
        Queue = wordBox;
        this.levelID = levelID;
        this.packID = packID;
        this.chapterID = chapterID;

        this.limitSteps = limitSteps;
        this.limitTime = limitTime;

        this.starsAndScores = starsAndScores;
        this.allowedCandys = candys;
        // candyList takes every key of candys, whatever its bool value.
        this.candyList = candys.Keys.ToList<string>();
        this.matPos = matPos;
        this.machines = machines;

        this.difficulty = (LevelDifficulty)(difficulty);
        this.tryTimesTag = tryTimesTag;

        fullScore = starsAndScores[3];
    }

    public int FullScore {
        get {
            return fullScore;
        }
    }

    public char[] Letter {
        get {
            return letters;
        }
        set {
            letters = value;
            queue = string.Empty;
            for (int i = 0; i < letters.Length; i++) {
                queue += letters[i].ToString();
            }
        }
    }

    public string Queue {
        get {
            return queue;
        }
        set {
            queue = value;
            letters = queue.ToCharArray();
        }
    }

    public int LetterCount {
        get {
            return letters.Length;
        }
    }
}
