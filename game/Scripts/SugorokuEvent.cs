/*
 * Holds one board event (its kind, a piece animation, a text and a number) and writes or reads it
 * through ES2 under keys made of a GUID prefix plus each field's name.
 */
using System;
using UnityEngine;

public class SugorokuEvent
{
    public enum SugorokuEventType
    {
        NONE,
        RATE_UP,
        RATE_DOWN,
        ADD_HUNTER,
        REMOVE_HUNTER,
        NETGUN,
        SLEEP,
        SONAR,
        SURRENDER,
        GET_COIN,
        DICE
    }

    public SugorokuEventType type;
    public Piece.AnimationType animation;
    public string info = string.Empty;
    public int value;

    public void SaveData(string GUID, ES2Writer es2writer)
    {
        // Enums are stored as ints, so reordering either enum's members changes what saved data
        // loads as.
        es2writer.Write((int)type, GUID + "type");
        es2writer.Write((int)animation, GUID + "animation");
        es2writer.Write(info, GUID + "info");
        es2writer.Write(value, GUID + "value");
    }

    public void LoadData(string GUID, ES2Reader es2reader)
    {
        try
        {
            // A failed read logs, reports an internal game error and leaves fields read before the
            // failure updated.
            type = (SugorokuEventType)es2reader.Read<int>(GUID + "type");
            animation = (Piece.AnimationType)es2reader.Read<int>(GUID + "animation");
            info = es2reader.Read<string>(GUID + "info");
            value = es2reader.Read<int>(GUID + "value");
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            SugorokuManager.Instance.GameInternalError();
        }
    }
}
