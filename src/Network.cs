/*
 * Routes the server's extension responses to mediators and sends the client's requests.
 * NetworkEngine's static constructor subscribes Gate.instance.handle to the client's response
 * event, so a message passes from that event to Gate and then to the mediator registered for its
 * command; each request carries GAME_PLAY_XITO and an SFSObject holding a type field.
 */
using System.Collections.Generic;
using Sfs2X;

namespace MVC.entrance.gate
{
    public class Gate
    {
        public static readonly Gate instance = new Gate();
        Dictionary<uint, Mediator> mediators = new Dictionary<uint, Mediator>();

        public void registerMediator(Mediator mediator)
        {
            // One mediator per id: registering another under the same id replaces the first.
            mediators[mediator.id] = mediator;
        }

        public void removeMediator(uint id)
        {
            mediators.Remove(id);
        }

        // A command with no mediator registered is dropped.
        public void handle(uint cmd, SFSObject data)
        {
            Mediator mediator;
            if (mediators.TryGetValue(cmd, out mediator)) mediator.handle(data);
        }
    }

    public abstract class Mediator
    {
        public uint id;

        protected Mediator(uint id)
        {
            this.id = id;
        }

        public abstract void handle(SFSObject data);
    }
}

public static class NetworkEngine
{
    public static SmartFox sfs = new SmartFox();

    static NetworkEngine()
    {
        // Runs before NetworkEngine is first used, even to read sfs, so the subscription is in
        // place before any response arrives.
        sfs.ExtensionResponse += MVC.entrance.gate.Gate.instance.handle;
    }

    public static void SendGamePlayExtensionRequest(GamePlayRequest request)
    {
        sfs.Send(request.cmd, request.data);
    }

    public static void LeaveRoom()
    {
        sfs.LeaveRoom(Singleton<GameManager>.Instance.room);
    }
}

public class GamePlayRequest
{
    public uint cmd = (uint)eSFSGameCMD.GAME_PLAY_XITO;
    public SFSObject data = new SFSObject();
}

public class BettingActionRequestXiTo : GamePlayRequest
{
    public BettingActionRequestXiTo(byte action)
    {
        data.PutUtfString("type", "bet");
        data.PutByte("action", action);
    }
}

public class OpenCardRequestXiTo : GamePlayRequest
{
    public OpenCardRequestXiTo(byte card)
    {
        data.PutUtfString("type", "open");
        data.PutByte("card", card);
    }
}
