/*
 * Base for a table view: it holds the seats, the chat panel and the start countdown, and leaves
 * restarting, removing a seat and showing final cards to subclasses. Seats are matched to players
 * through each seat's player field, and CreatChatUI must run before OnShowChat can toggle the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class GamePlayTLMNView : MonoBehaviour
{
    public Text lblRoomId, lblBetRoom, lblTimeStart;
    public Button btnChat, btnStart;
    public GameObject cardPrefab, centerPort, chatPrefab;
    public PlayerViewTLMN[] playerView;
    public IPlayer currentPlayer;
    public bool isDelayStartGame;

    GameObject chat;
    Coroutine timeStart;

    public void CreatChatUI()
    {
        chat = Instantiate(chatPrefab, transform);
        chat.SetActive(false);
    }

    public void OnShowChat()
    {
        chat.SetActive(!chat.activeSelf);
    }

    // The user leaves the table.
    public void OnDialogConfirm()
    {
        NetworkEngine.LeaveRoom();
        Destroy(gameObject);
    }

    public PlayerViewTLMN FindPlayerView(string username)
    {
        foreach (PlayerViewTLMN view in playerView)
        {
            if (view.player != null && view.player.playerInfo.username == username) return view;
        }
        return null;
    }

    public void ShowStartTime(int seconds)
    {
        // Any running countdown is stopped first, so two never write the label at once.
        StopTimeStart();
        timeStart = StartCoroutine(PlayerViewTLMN.CountDown(lblTimeStart, seconds));
    }

    public void StopTimeStart()
    {
        // The label is hidden even when no countdown was running.
        if (timeStart != null) StopCoroutine(timeStart);
        lblTimeStart.gameObject.SetActive(false);
    }

    public void UpdateMaster(IPlayer master)
    {
        foreach (PlayerViewTLMN view in playerView) view.objMaster.SetActive(view.player == master);
    }

    public List<PlayerViewTLMN> GetPlayerActive()
    {
        List<PlayerViewTLMN> active = new List<PlayerViewTLMN>();
        foreach (PlayerViewTLMN view in playerView)
        {
            // A seat counts as taken while its btnInfo is active, whatever its player field holds.
            if (view.btnInfo.gameObject.activeSelf) active.Add(view);
        }
        return active;
    }

    public abstract void RestartGame();
    public abstract void RemoveSlot(IPlayer player);
    public abstract void ShowCardFinish(SummaryTLMN model);
}
