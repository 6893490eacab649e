/*
 * Turns each server message into calls on the table view and the manager's player list, choosing
 * by the message's type string. Join and update add players, leave removes them, and deal gives
 * each known player their new cards before the view draws only the local user's hand. Gate calls
 * handle when a message's command equals the id passed to the constructor.
 */
using System;
using MVC.entrance.gate;
using Sfs2X;

// The server's GAME_PLAY_XITO messages, by their type, to the view.
public class GamePlayXitoMediator : Mediator
{
    GamePlayXitoView view;

    public GamePlayXitoMediator(GamePlayXitoView view, uint id) : base(id)
    {
        this.view = view;
    }

    public override void handle(SFSObject data)
    {
        GamePlayXitoManager manager = GamePlayBase<GamePlayXitoManager>.Instance;
        string userName = data.GetUtfString("userName");
        // A missing or unknown type matches no case, and the message does nothing.
        switch (data.GetUtfString("type"))
        {
            case "update":
                UpdateDataXiToModel update = new UpdateDataXiToModel(data);
                manager.game_type = data.GetInt("gameType");
                view.HandUpdateGame(update);
                foreach (PlayerModel model in update.alldata.players)
                {
                    IPlayer player = manager.AddPlayer(model);
                    // AddPlayer puts only the local user on Side_1, so that player becomes the
                    // view's currentPlayer.
                    if (player.mSide == ESide.Side_1) view.currentPlayer = player;
                    view.AddSlot(player, model, update);
                }
                // A table in play: what the players hold is dealt to them.
                if (Array.Exists(update.alldata.players, p => p.cards != null)) Deal(manager, update.alldata.players);
                break;
            case "join":
                view.AddSlot(manager.AddPlayer(new PlayerModel(data)), null, null);
                break;
            case "leave":
                IPlayer leaving = manager.FindPlayer(userName);
                // A leave for a name the manager does not know is ignored.
                if (leaving != null)
                {
                    view.RemoveSlot(leaving);
                    manager.players.Remove(leaving);
                }
                break;
            case "deal":
                Deal(manager, new ActionGameXiToModel(data).allData.players);
                break;
            case "open":
                view.ShowCardOpen(userName, data.GetByte("card"));
                break;
            case "turn":
                ByteArray allowed = data.GetByteArray("allowedActions");
                // A turn without allowedActions passes null to the view rather than an empty
                // array.
                view.HandChangeTurn(userName, data.GetLong("time"), allowed == null ? null : allowed.Bytes);
                break;
            case "bet":
                view.UpdateMoneyXiTo(userName, data.GetLong("playerMoney"));
                view.UpdateAllBetting(data.GetLong("totalBetting"), data.GetLong("callBetting"));
                // OnPlayerBet runs as a coroutine on the view, so its animation spreads over
                // frames while the labels above change at once.
                view.StartCoroutine(view.OnPlayerBet(userName, data.GetLong("money"), data.GetByte("action"), data.GetLong("totalBetting")));
                break;
            case "state":
                view.HandChangeState(new ActionGameXiToModel(data));
                break;
            case "finish":
                view.StartCoroutine(view.ShowEfectWin(new ActionGameXiToModel(data)));
                break;
            case "restart":
                view.RestartGame();
                break;
        }
    }

    /// <summary>
    /// position stays -1 unless the local user is among the players; then it is 0, and that user's
    /// cards and the public cards go to DrawCard. Example: a user holding two cards gives
    /// DrawCard(2, 0, those cards, publicCards) and then ShowCurrentResult; with no user cards
    /// nothing is rated.
    /// </summary>
    void Deal(GamePlayXitoManager manager, PlayerModel[] players)
    {
        byte[] cards = new byte[0], publicCards = new byte[0];
        int position = -1;
        foreach (PlayerModel model in players)
        {
            IPlayer player = manager.FindPlayer(model.userName);
            // Names the manager does not know, such as players who have not joined, are skipped.
            if (player == null) continue;
            manager.SetCards(player, model.cards);
            if (player.mSide == ESide.Side_1)
            {
                position = 0;
                if (model.cards != null) cards = model.cards.Bytes;
                if (model.publicCards != null) publicCards = model.publicCards.Bytes;
            }
        }
        view.DrawCard(cards.Length, position, cards, publicCards);
        if (cards.Length > 0) view.ShowCurrentResult(cards);
    }
}
