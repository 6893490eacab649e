// The start: does Unity's part. It builds the table's scene as Unity would load it and plays a
// session script, a line at a time, each followed by one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sfs2X;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the view built by the last login; Find and Show both start from it, so a script needs a
/// login line before any click or show line.
/// </summary>
public static class Table
{
    public static GamePlayXitoView view;

    /// <summary>
    /// args[0] is the script's path; each line is echoed with a "&gt; " prefix before it runs, so
    /// whatever the line prints follows its own command in the output.
    /// </summary>
    public static void Main(string[] args)
    {
        foreach (string line in File.ReadAllLines(args[0]))
        {
            Console.WriteLine("> " + line);
            Run(line);
        }
    }

    public static void Run(string line)
    {
        // Split on single spaces: "login alice 7 1000" gives login, alice, 7 and 1000, while two
        // spaces in a row would give an empty word.
        string[] words = line.Split(' ');
        // A line opening with a brace is a whole server message in JSON, raised through the
        // client's response event under GAME_PLAY_XITO as if the server had sent it; it is tested
        // before the keywords, so JSON never reaches them.
        if (line.StartsWith("{")) NetworkEngine.sfs.Respond((uint)eSFSGameCMD.GAME_PLAY_XITO, SFSObject.NewFromJsonData(line));
        else if (words[0] == "login") Login(words[1], int.Parse(words[2]), long.Parse(words[3]));
        else if (words[0] == "click") Find(words[1]).GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData());
        else if (words[0] == "confirm") ManagerSingleton<EventDispatcher>.Instance.DialogConfirm();
        else if (words[0] == "wait") Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "show") Show(view.transform, "");
        // Every line, recognised or not, ends with Engine.Run for a thirtieth of a second, so a
        // wait line runs its own span and then this one.
        Engine.Run(1 / 30f);
    }

    // What the lobby sets when the user sits at a table; then the table's scene starts.
    static void Login(string user, int room, long betRoom)
    {
        // Instance creates the GameManager on first use and keeps it, so these values are what
        // every later Singleton<GameManager> read sees; the username here decides which player
        // AddPlayer puts on Side_1.
        GameManager game = Singleton<GameManager>.Instance;
        game.userInfo = new UserInfo { username = user };
        game.room = new Room(room);
        game.betRoom = betRoom;
        // Each login builds a new scene, and the earlier view is no longer where Find and Show
        // begin.
        view = Build();
    }

    // The active object of that name under the view, or with PARENT/N the parent's child N.
    public static GameObject Find(string path)
    {
        // Example: "seat2/0" finds seat2 and returns its first child; a path with no slash returns
        // the match itself, or null when nothing matches.
        string[] parts = path.Split('/');
        GameObject found = Find(view.transform, parts[0]);
        return parts.Length > 1 ? found.transform.GetChild(int.Parse(parts[1])).gameObject : found;
    }

    /// <summary>
    /// Depth-first in child order: an inactive object hides itself and its whole subtree, and the
    /// first match wins.
    /// </summary>
    static GameObject Find(Transform t, string name)
    {
        if (!t.gameObject.activeSelf) return null;
        if (t.name == name) return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = Find(t.GetChild(i), name);
            if (found != null) return found;
        }
        return null;
    }

    // Every object on screen: active and not scaled to nothing.
    static void Show(Transform t, string indent)
    {
        GameObject obj = t.gameObject;
        // Objects scaled to zero on x, such as chosePanel as Build makes it, are skipped with all
        // their children, as are inactive ones.
        if (!obj.activeSelf || t.localScale.x == 0) return;
        string line = indent + obj.name;
        Text text = obj.GetComponent<Text>();
        if (text != null) line += " \"" + text.text + "\"";
        Image image = obj.GetComponent<Image>();
        if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
        Graphic graphic = obj.GetComponent<Graphic>();
        // A colour is printed as r,g,b, and only when it is not pure white.
        if (graphic != null && !graphic.color.Equals(Color.white)) line += " colour " + graphic.color.r + "," + graphic.color.g + "," + graphic.color.b;
        // The position is local to the parent and is printed only when x or y is not zero.
        if (t.localPosition.x != 0 || t.localPosition.y != 0) line += " at " + t.localPosition.x + "," + t.localPosition.y;
        Button button = obj.GetComponent<Button>();
        if (button != null && !button.interactable) line += " [off]";
        Console.WriteLine(line);
        // Each level of children is indented two more spaces, so the printout reads as the tree.
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), indent + "  ");
    }

    // The scene; the view's fields are wired by name, as Unity does when it loads a scene.
    public static GamePlayXitoView Build()
    {
        Dictionary<string, object> fields = new Dictionary<string, object>();
        // The card prefab carries the Image and the CardTexture that TLMNCard and CardTexture
        // fetch with GetComponent.
        GameObject card = new GameObject("card");
        card.AddComponent<Image>();
        card.AddComponent<CardTexture>();
        fields["cardPrefab"] = card;
        fields["chatPrefab"] = Label(null, "chat", "Chat").gameObject;
        List<ChipInfor> chips = new List<ChipInfor>();
        // Four chips named chip1, chip10, chip100 and chip1000, from Math.Pow(10, i); each is also
        // stored under its name in PoolBoss.Items so SpawnInPool can copy it, and its Text sits on
        // the chip itself, where ChipInfor.SetMoney's GetComponentInChildren finds it.
        for (int i = 0; i < 4; i++)
        {
            GameObject chip = Label(null, "chip" + Math.Pow(10, i), "").gameObject;
            chips.Add(chip.AddComponent<ChipInfor>());
            PoolBoss.Items[chip.name] = chip.transform;
        }
        fields["lstSlostChip"] = chips;

        Transform t = new GameObject("GamePlayXito").transform;
        fields["lblRoomId"] = Label(t, "lblRoomId", "Bàn ");
        foreach (string name in new[] { "lblBetRoom", "txtGameType", "txtMoneyCall", "txtTotalMoney", "lblTimeStart" }) fields[name] = Label(t, name, "");
        fields["centerPort"] = Child(t, "centerPort");
        fields["typeChips"] = Stacks(t);
        // One array is set on both playerView and playerViewXito, so the base class and the
        // subclass share the same five seats; array covariance lets a PlayerViewXito[] fill the
        // PlayerViewTLMN[] field.
        PlayerViewXito[] seats = new PlayerViewXito[5];
        for (int i = 0; i < seats.Length; i++) seats[i] = Seat(t, i);
        fields["playerView"] = seats;
        fields["playerViewXito"] = seats;
        // Children made with active false start hidden, as resultCards, objFinishGame and
        // showCards do here.
        fields["resultCards"] = Child(t, "resultCards", false).AddComponent<Image>();
        foreach (string name in new[] { "btnTo", "btnToTatCa", "btnTo12", "btnTo14", "btnToX2", "btnTheo", "btnNhuong", "btnUpBo", "btnChat", "btnStart" })
        {
            fields[name] = Child(t, name).AddComponent<Button>();
        }
        fields["objFinishGame"] = Child(t, "objFinishGame", false);
        Transform showCards = Child(t, "showCards", false).transform;
        fields["showCards"] = showCards;
        fields["txtHighestCards"] = Label(showCards, "txtHighestCards", "").gameObject;
        GameObject chosePanel = Child(t, "chosePanel");
        // chosePanel stays active but is scaled to zero, so Find still reaches choseCards while
        // Show leaves the panel out.
        chosePanel.transform.localScale = Vector3.zero;
        fields["choseCards"] = Child(chosePanel.transform, "choseCards").transform;
        Sprite[] sprChi = new Sprite[9];
        // One sprite per Chi value, 0 to 8, loaded from Chi/ plus the value's name, so the array's
        // index is the Chi cast to int.
        for (int i = 0; i < sprChi.Length; i++) sprChi[i] = Resources.Load<Sprite>("Chi/" + (Chi)i);
        fields["sprChi"] = sprChi;

        GamePlayXitoView table = t.gameObject.AddComponent<GamePlayXitoView>();
        foreach (KeyValuePair<string, object> field in fields) typeof(GamePlayXitoView).GetField(field.Key).SetValue(table, field.Value);
        return table;
    }

    static PlayerViewXito Seat(Transform parent, int index)
    {
        // btnInfo starts inactive, and GetPlayerActive counts a seat only while btnInfo is active,
        // so a new seat reads as empty.
        PlayerViewXito seat = Child(parent, "seat" + index).AddComponent<PlayerViewXito>();
        Transform s = seat.transform;
        seat.btnInfo = Child(s, "btnInfo", false).AddComponent<Button>();
        // Name, money and countdown are children of btnInfo, so they show only when it does; the
        // countdown is also hidden on its own until StartCountDown.
        seat.txtName = Label(seat.btnInfo.transform, "txtName", "");
        seat.txtMoney = Label(seat.btnInfo.transform, "txtMoney", "");
        seat.txtCountDown = Label(seat.btnInfo.transform, "txtCountDown", "");
        seat.txtCountDown.gameObject.SetActive(false);
        seat.objMaster = Child(seat.btnInfo.transform, "objMaster", false);
        seat.btnInvite = Child(s, "btnInvite").AddComponent<Button>();
        seat.portCard = Child(s, "portCard");
        seat.typeChips = Stacks(s);
        seat.objTypeBettings = new GameObject[8];
        // One hidden marker for each ActionGameXiTo value, named after it (BET to FOLD) and
        // indexed by its byte.
        for (int a = 0; a < 8; a++) seat.objTypeBettings[a] = Child(s, ((ActionGameXiTo)a).ToString(), false);
        // The fold and all-in markers are those same array entries, not separate objects.
        seat.objUpBo = seat.objTypeBettings[(int)ActionGameXiTo.FOLD];
        seat.objChoiTatTay = seat.objTypeBettings[(int)ActionGameXiTo.ALL_IN];
        seat.resultFinish = Label(s, "resultFinish", "").gameObject;
        seat.resultFinish.SetActive(false);
        seat.iconResult = new Image[] { Child(s, "iconWin", false).AddComponent<Image>() };
        seat.objMoneyExchange = Label(s, "objMoneyExchange", "").gameObject;
        seat.objMoneyExchange.SetActive(false);
        return seat;
    }

    // One stack for each chip value: 1, 10, 100, 1000.
    static Transform[] Stacks(Transform parent)
    {
        // Stacks are named stack1 to stack1000 under a child named chips, matching the chip values
        // that Build makes.
        Transform chips = Child(parent, "chips").transform;
        Transform[] stacks = new Transform[4];
        for (int i = 0; i < stacks.Length; i++) stacks[i] = Child(chips, "stack" + Math.Pow(10, i)).transform;
        return stacks;
    }

    static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.SetActive(active);
        return obj;
    }

    static Text Label(Transform parent, string name, string text)
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
