/*
 * Shared enums that name end-game results, property types, weapon keys and bullet types.
 */
using UnityEngine;

public enum EndGameState
{
    LOSE,
    WIN,
    DRAW
}

public enum PropType
{
    Health, Money
}

public enum WeaponKey
{
    PISTOL,
    AUTO,
    SHOTGUN,
    SNIPER_RIFLE,
}

public enum BulletType
{
    Single,
    Split
}
