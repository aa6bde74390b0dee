/*
 * ScriptableObject asset that holds a single serialized WorldInfo with the game's world data.
 */
using UnityEngine;
using Main.Data;

public class GameData : ScriptableObject
{
    [SerializeField]
    public WorldInfo worldInfo;
}
