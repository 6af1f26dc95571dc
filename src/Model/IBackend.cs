/*
 * Declares the game-state store shared by the client, pathfinding and view: storing, updating and
 * removing players, dragons, map cells and results, a chat message queue, and the server-reported
 * time, own ID and online count.
 */
using System;
using System.Collections.Generic;
using Informatik3.Model.Element;

namespace Informatik3.Model
{
    public interface IBackend
    {
        /// <summary>
        /// Throws when no other player shares the own player's cell.
        /// </summary>
        int GetPlayerIdOnSameMapcell();
        void StorePlayer(Player p);
        void StorePlayers(List<Player> ps);
        void RemovePlayer(Player p);
        void StoreMap(Map m);
        void StoreDragon(Dragon d);
        void RemoveDragon(Dragon d);
        Map GetMap();
        List<Dragon> GetDragons();
        List<Player> GetPlayers();
        Queue<ChatMessage> GetChatMessages();
        ChatMessage GetChatMessage();
        void AddChatMessage(ChatMessage message);
        List<Result> GetResults();
        Result GetResult(int x);
        void StoreResult(Result r);
        void UpdateDragon(Dragon d);
        void UpdatePlayer(Player p);
        void UpdateMapcell(IMapcell m);
        int PlayersCount { get; }
        String ServerMessage { get; }
        long ServerTime { get; set; }
        int OwnID { get; set; }
        int PlayersOnline { get; set; }
    }
}
