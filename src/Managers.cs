/*
 * Shared services reached through lazily created singletons: the game manager with the seated
 * user, room and stake, a relay for the confirm dialog, one audio source, and money formatting.
 * Each type argument of Singleton<T> has its own instance, made on the first read of Instance and
 * kept after that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sfs2X;
using UnityEngine;
using UnityEngine.UI;

public class Singleton<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null) instance = new T();
            return instance;
        }
    }
}

public class ManagerSingleton<T> : Singleton<T> where T : class, new()
{
}

public class GamePlayBase<T> : Singleton<T> where T : class, new()
{
    public List<IPlayer> players = new List<IPlayer>();

    public IPlayer FindPlayer(string username)
    {
        // Returns the first player with that username, or null when there is none.
        return players.Find(p => p.playerInfo.username == username);
    }

    public void ClearPlayersInGame()
    {
        players.Clear();
    }
}

// Set when the user logs in and sits at a table.
public class GameManager
{
    public Room room;
    public long betRoom;
    public UserInfo userInfo;
}

public class UserInfo
{
    public string username;
    public long money;
}

public class EventDispatcher
{
    public event Action EventDialogConfirm;

    // The confirm dialog calls this when the user accepts.
    public void DialogConfirm()
    {
        // With no subscribers the call does nothing.
        if (EventDialogConfirm != null) EventDialogConfirm();
    }
}

public class AudioManager
{
    public enum SoundEfectCard { CHIP_BAY, WIN, BAI_CHIA, PLAYER_LEAVE_ROOM, PLAYER_JOIN_ROOM }

    AudioSource source;

    public void PlaySound(SoundEfectCard sound, bool oneShot = true)
    {
        // The audio source is made on the first sound and reused after that.
        if (source == null) source = new GameObject("Audio").AddComponent<AudioSource>();
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + sound);
        // oneShot plays the clip over whatever is already playing; otherwise it replaces the
        // source's clip and restarts it.
        if (oneShot)
        {
            source.PlayOneShot(clip);
        }
        else
        {
            source.clip = clip;
            source.Play();
        }
    }
}

public static class Utility
{
    public static void ChangeFrontInObject(GameObject obj)
    {
        Font font = Resources.Load<Font>("Fonts/Game");
        foreach (Text text in obj.GetComponentsInChildren<Text>(true)) text.font = font;
    }

    public static class Convert
    {
        // 1234567 -> "1.234.567"
        public static string Chip(long money)
        {
            return money.ToString("#,0", new NumberFormatInfo { NumberGroupSeparator = "." });
        }

        // 1500 -> "1.5K", 1200000 -> "1.2M"
        public static string ChipToK(long money)
        {
            // The integer division by 100000 comes before the division by 10.0, so the value is
            // cut, not rounded, to one decimal: 1290000 gives 12 and then "1.2M", and 1000000
            // gives "1M".
            if (money >= 1000000) return (money / 100000 / 10.0).ToString(CultureInfo.InvariantCulture) + "M";
            if (money >= 1000) return (money / 100 / 10.0).ToString(CultureInfo.InvariantCulture) + "K";
            return money.ToString();
        }
    }
}
