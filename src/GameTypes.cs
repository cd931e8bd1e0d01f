using UnityEngine;

// One piece on the board. A struct, so copies stay apart: Globals.playerDinoList keeps the teams
// as picked while GameManager.RunningDinos moves the pieces.
public struct DinoInfo
{
    public int dinoIndex;   // 1 to 9, as in Globals.g_DinoSelectInfos
    public int dinoPos;     // 1 to 11, as in Globals.positionArray
    public int dinoHp;
    public bool myDinoFlag;
    public int dinoClass;
    public int attackValue;
    public int magicValue;
    public GameObject dinoObject;
}

public struct DinoSelectInfo
{
    public int dinoIndex;
    public string dinoName;
    public int attackValue;
    public int magicValue;
    public int defenseValue;
}

public struct CompassResultInfo
{
    public int fromPos;
    public int toPos;
}

public enum PlayStateEnum { START_STATE, PRE_ACTION_STATE, PROCESS_PATH_STATE, MOVE_STATE, ATTACK_STATE, MAGIC_STATE }

// Worth the number of stones the compass may hold.
public enum DiffcultyEnum { FOUR_STONE_MODE = 4, SIX_STONE_MODE = 6, EIGHT_STONE_MODE = 8 }

// The stone on a compass direction; 0 is an empty direction.
public enum PathButtonTypeEnum { ATTACK = 1, MOVE, MAGIC, NOUSE }

// What is sent (PlayContentTypeEnum) and what is received (DinoMethodEnum) agree.
public enum PlayContentTypeEnum { ATTACK = 1, MOVE, MAGIC }

public enum DinoMethodEnum { ATTACK = 1, MOVE, MAGIC }

public enum MagicEffectTypeEnum { FIRE = 1, LIGHTENING, ROCKFALL }
