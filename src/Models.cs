/*
 * Reads the server's SFSObject messages into plain fields; a missing key leaves whatever the
 * SFSObject getter returns for absence. Players come from an SFSArray of objects, each read by
 * PlayerModel, and every message model reads one table under data and one under alldata or
 * allData.
 */
using Sfs2X;

public class PlayerModel
{
    public string userName;
    public long money, moneyExchange;
    public bool isMaster, isBest;
    public byte lastAction, state;
    public ByteArray cards, publicCards, bestCards;

    public PlayerModel(SFSObject obj)
    {
        userName = obj.GetUtfString("userName");
        money = obj.GetLong("money");
        isMaster = obj.GetBool("isMaster");
        lastAction = obj.GetByte("lastAction");
        state = obj.GetByte("state");
        cards = obj.GetByteArray("cards");
        publicCards = obj.GetByteArray("publicCards");
        bestCards = obj.GetByteArray("bestCards");
        moneyExchange = obj.GetLong("moneyExchange");
        isBest = obj.GetBool("isBest");
    }
}

// An absent data object reads as empty.
public class XiToDataModel
{
    public byte gameState;
    public long time, money, callBetting, totalBetting;
    public int currentRound;
    public ByteArray allowedActions;
    public PlayerModel[] players;

    public XiToDataModel(SFSObject obj)
    {
        if (obj == null) obj = new SFSObject();
        gameState = obj.GetByte("gameState");
        time = obj.GetLong("time");
        money = obj.GetLong("money");
        currentRound = obj.GetInt("currentRound");
        callBetting = obj.GetLong("callBetting");
        totalBetting = obj.GetLong("totalBetting");
        allowedActions = obj.GetByteArray("allowedActions");
        SFSArray list = obj.GetSFSArray("players");
        // A missing players array gives an empty array, not null, so callers can loop over it
        // directly.
        players = new PlayerModel[list == null ? 0 : list.Size()];
        for (int i = 0; i < players.Length; i++) players[i] = new PlayerModel(list.GetSFSObject(i));
    }
}

public class UpdateDataXiToModel
{
    public XiToDataModel data, alldata;

    public UpdateDataXiToModel(SFSObject obj)
    {
        data = new XiToDataModel(obj.GetSFSObject("data"));
        // This model reads "alldata" in lowercase, while ActionGameXiToModel reads "allData"; the
        // key has to match the message being read.
        alldata = new XiToDataModel(obj.GetSFSObject("alldata"));
    }
}

public class ActionGameXiToModel
{
    public XiToDataModel data, allData;

    public ActionGameXiToModel(SFSObject obj)
    {
        data = new XiToDataModel(obj.GetSFSObject("data"));
        allData = new XiToDataModel(obj.GetSFSObject("allData"));
    }
}

// What ShowCardFinish takes; no Xì tố message carries one.
public class SummaryTLMN
{
}
