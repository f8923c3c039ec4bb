/*
 * Plain data classes used during a battle. Move2Death steps a covering object along one direction
 * until its step budget runs out. GameContext holds per-turn state such as pressed and leftover
 * buttons, wiped letters, collection targets, leftover prop counts as strings and one-shot effect
 * flags, all reset together by ResetContext. ChoseThingsAffsir pairs a target type with a callback
 * to run once something is selected, and InfosPassedToOverDialog carries level, stars and score to
 * the result dialog.
 */
using RalbeVex;
using RalbeVex.Public;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Move2Death {
    public CellLayout cellLayout;
    public CoverageObjects behaviour;
    public MoveDirection direction;
    public int totalSteps;
    public int leftSteps;
    public string currentPos;

    public Move2Death() {
    }

    /// <summary>
    /// Decrements before checking, so a leftSteps of 3 gives moves on the first two calls and none
    /// on the third; currentPos is not advanced here, so the next target comes from whatever
    /// position the caller last stored.
    /// </summary>
    public void ContniueMove() {
        leftSteps--;
        if (leftSteps > 0) {
            behaviour.MoveTo(cellLayout.GetNextPos(direction, currentPos));
        }
    }
}

public class GameContext {
    //用于找出最长词
    public List<ToBeWipedBtnBehaviour> lastPressd;
    //用于跟正确信息匹配
    public List<ToBeWipedBtnBehaviour> lastLeft;
    public string leftBomb = string.Empty;
    public string leftMagic = string.Empty;
    public string leftuniversal = string.Empty;
    public string leftshuffle = string.Empty;
    public string leftSteps = string.Empty;
    //最近擦掉的单词
    public string lastWipeLetters;
    //最近剩下的字母
    public string sortedLastLeftLetters;
    //记录是否是正确的词；
    public bool isRightAnswer;
    //储存解锁道具，完成关卡需要的
    public char[] lettersToFill;

    //储存需要收集的机关
    public Dictionary<string, string> thingsToBeCollected;
    public List<string> candiesToMakeUp;

    public bool lastCandyAppearEffectPlayed;
    public bool lastCandyDisAppearEffectPlayed;
    public bool lastCandyInAppearEffectPlayed;
    public bool lastSwitchBoxEffectPlayed;
    public bool lastChainSoundEffectPlayed;

    public int finalBombLeft;

    //最长连词
    public bool lastLongestHintValid;
    public string lastLongestHint = string.Empty;
    public float lastDelay4CheckMachines;

    /// <summary>
    /// Calls ResetContext so every collection field starts non-null.
    /// </summary>
    public GameContext() {
        ResetContext();
    }

    /// <summary>
    /// Assigns new list and dictionary instances rather than clearing the old ones, so references
    /// taken earlier keep their old contents; lastLongestHintValid and lastLongestHint are left
    /// unchanged here.
    /// </summary>
    public void ResetContext() {
        lastPressd = new List<ToBeWipedBtnBehaviour>();
        lastLeft = new List<ToBeWipedBtnBehaviour>();

        lastWipeLetters = string.Empty;
        sortedLastLeftLetters = string.Empty;
        isRightAnswer = false;
        lettersToFill = new char[0];

        thingsToBeCollected = new Dictionary<string, string>();
        candiesToMakeUp = new List<string>();

        lastCandyAppearEffectPlayed = false;
        lastCandyDisAppearEffectPlayed = false;
        lastCandyInAppearEffectPlayed = false;
        lastSwitchBoxEffectPlayed = false;
        lastChainSoundEffectPlayed = false;
        finalBombLeft = 0;
        lastDelay4CheckMachines = 0f;

        leftBomb = string.Empty;
        leftMagic = string.Empty;
        leftuniversal = string.Empty;
        leftshuffle = string.Empty;
        leftSteps = string.Empty;
    }
}
//选择动作施加的结构类
public class ChoseThingsAffsir {
    public SelectingState state;
    public Type targetType;
    public UnityEngine.Object target;
    public Dictionary<ParticleType, GameObject> particlesToRelease;

    private bool exected = false;
    public System.Action<UnityEngine.Object> afterSelectedDo = null;

    /// <summary>
    /// Only the target type and callback are supplied; particlesToRelease starts empty while state
    /// and target keep their defaults until set by the caller.
    /// </summary>
    public ChoseThingsAffsir(Type targetType, System.Action<UnityEngine.Object> afterSelectedDo) {
        this.targetType = targetType;
        this.afterSelectedDo = afterSelectedDo;
        this.particlesToRelease = new Dictionary<ParticleType, GameObject>();
        this.exected = false;
    }

    public bool Executed {
        get;
        set;
    }
}
//失败和通关界面相关信息
public class InfosPassedToOverDialog {
    public int levelID;
    public int starNum;
    public int score;
    public InfosPassedToOverDialog(int level, int starNum, int score) {
        this.levelID = level;
        this.starNum = starNum;
        this.score = score;
    }
}
