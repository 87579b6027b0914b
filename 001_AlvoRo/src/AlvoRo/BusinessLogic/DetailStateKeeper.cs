/*
 * Keeps the set of explored object ids for DetailSplitter and reports each newly explored id
 * through OnMapObjectExplored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class DetailStateKeeper
    {
        private List<int> ExploredRooms;

        public event Action<int> OnMapObjectExplored = delegate { };

        public DetailStateKeeper()
        {
            ExploredRooms = new List<int>();
        }

        public bool IsRoomExplored(int id)
        {
            return ExploredRooms.Contains(id);
        }

        /// <summary>
        /// A repeated id neither grows the list nor raises the event again until PrepareForNextUse
        /// clears it.
        /// </summary>
        public void ExploreRoom(int id)
        {
            if (!ExploredRooms.Contains(id))
            {
                ExploredRooms.Add(id);
                OnMapObjectExplored(id);
            }
        }

        public void PrepareForNextUse()
        {
            ExploredRooms.Clear();
        }
    }
}
