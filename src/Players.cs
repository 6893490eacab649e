using System.Collections.Generic;
using Sfs2X;

public interface IPlayer
{
    UserInfo playerInfo { get; set; }
    List<ICard> playerCards { get; set; }
    bool inTurn { get; set; }
    bool isMaster { get; set; }
    ESide mSide { get; set; }
}

public class Player : IPlayer
{
    public UserInfo playerInfo { get; set; }
    public List<ICard> playerCards { get; set; } = new List<ICard>();
    public bool inTurn { get; set; }
    public bool isMaster { get; set; }
    public ESide mSide { get; set; }
}

public class GamePlayXitoManager : GamePlayBase<GamePlayXitoManager>
{
    public int game_type;

    // The local user sits on Side_1, anyone else on the lowest free side from Side_2.
    public IPlayer AddPlayer(PlayerModel model)
    {
        Player player = new Player();
        player.playerInfo = new UserInfo { username = model.userName, money = model.money };
        player.isMaster = model.isMaster;
        player.mSide = ESide.Side_1;
        if (model.userName != Singleton<GameManager>.Instance.userInfo.username)
        {
            player.mSide = ESide.Side_2;
            while (players.Exists(p => p.mSide == player.mSide)) player.mSide++;
        }
        players.Add(player);
        return player;
    }

    // The server sends every card a player holds: only those past the ones held are new.
    public void SetCards(IPlayer player, ByteArray cards)
    {
        if (cards == null) return;
        for (int i = player.playerCards.Count; i < cards.Length; i++)
        {
            XiToCard card = new XiToCard();
            card.InitCard(cards.Bytes[i], player.mSide);
            player.playerCards.Add(card);
        }
    }
}
