/*
 * Reads the shell's cell grid, carves it into map objects, links those objects through junctions
 * and tracks which ones have been opened. Split runs three passes in order. RegisterObjects claims
 * rectangles of each cell code as Explorable objects. PrepareTempCanvasToChildCheck repaints the
 * working Canvas with object ids. CheckObjectContacts then reads those ids to find what lies on
 * each side of every junction and fills the ObjectsForOpenning lists. Events report each object
 * and each room with its link count. Open and OpenAll mark objects explored through the
 * DetailStateKeeper, spreading through wide corridors to their neighbors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    /// <summary>
    /// One map object: a rectangle anchored at Position that spans Size.X cells toward higher X and
    /// Size.Y cells toward lower Y, plus the objects that open along with it.
    /// </summary>
    public class Explorable
    {
        /// <summary>
        /// ParentId for top-level objects; only the InnerRoom parts of wide corridors get a real
        /// parent id.
        /// </summary>
        public const int NoParent = -1;

        public readonly int Id;
        public readonly int ParentId;
        public readonly ExplorableType Type;
        public readonly Pair<int, int> Position;
        public readonly Pair<int, int> Size;
        /// <summary>
        /// Filled by the corridor part builders and by CheckObjectContacts. For a plain room, each
        /// junction it touches adds exactly two entries.
        /// </summary>
        public readonly List<Explorable> ObjectsForOpenning;

        public Explorable(int id, int parentId, ExplorableType type, Pair<int, int> position, Pair<int, int> size)
        {
            Id = id;
            ParentId = parentId;
            Type = type;
            Position = position;
            Size = size;

            ObjectsForOpenning = new List<Explorable>();
        }

        /// <summary>
        /// Wide corridors are the only objects whose opening spreads to their neighbors.
        /// </summary>
        public bool IsWideCorridor()
        {
            return Type == ExplorableType.WideLargeCorridorHoriz || Type == ExplorableType.WideLargeCorridorVert ||
                            Type == ExplorableType.WideLittleCorridorHoriz || Type == ExplorableType.WideLittleCorridorVert ||
                            Type == ExplorableType.WideSmallCorridorHoriz || Type == ExplorableType.WideSmallCorridorVert;
        }
    }

    public class DetailSplitter
    {
        private ShellFormer Former;

        public readonly DetailStateKeeper stateKeeper;

        /// <summary>
        /// Working grid with two uses. During RegisterObjects it marks claimed cells with their
        /// cell code. After PrepareTempCanvasToChildCheck it holds the id of the object covering
        /// each cell, or 0 where there is none.
        /// </summary>
        private int[,] Canvas;
        /// <summary>
        /// Starts at 100, so no object id is 0, the value of an empty Canvas cell; GetObject on
        /// such a cell therefore returns null.
        /// </summary>
        private int IdCounter;

        private List<Explorable> Objects;

        public event Action<int, ExplorableType, Pair<int, int>, Pair<int, int>> OnMapObjectCreated = delegate { };
        public event Action<int, ExplorableType, int> OnRoomCreated = delegate { };

        public event Action OnAllMapObjectsCreated = delegate { };
        public event Action OnAllRoomsCreated = delegate { };

        public DetailSplitter()
        {
            stateKeeper = new DetailStateKeeper();

            IdCounter = 100;
            Canvas = new int[100, 100];

            Objects = new List<Explorable>();
        }

        public void Init(ShellFormer former)
        {
            Former = former;
        }

        /// <summary>
        /// Resets ids, objects, the explored set and the Canvas; the shell reference from Init is
        /// kept.
        /// </summary>
        public void PrepareForNextUse()
        {
            stateKeeper.PrepareForNextUse();

            IdCounter = 100;
            Objects.Clear();
            Canvas = new int[100, 100];
        }

        /// <summary>
        /// The passes depend on one another: contacts are found through the ids painted in the
        /// second pass, and that pass needs the objects registered in the first.
        /// </summary>
        public void Split()
        {
            RegisterObjects();
            PrepareTempCanvasToChildCheck();
            CheckObjectContacts();
        }

        /// <summary>
        /// Does nothing for an id that is already explored. Opening a wide corridor also opens its
        /// neighbors.
        /// </summary>
        public void Open(int id)
        {
            if (!stateKeeper.IsRoomExplored(id))
            {
                Explorable explorableObject = GetObject(id);
                stateKeeper.ExploreRoom(id);

                if (explorableObject.IsWideCorridor())
                    OpenNearby(explorableObject.Id);
            }
        }

        /// <summary>
        /// An object already explored through an earlier object's spread is skipped when the loop
        /// reaches it.
        /// </summary>
        public void OpenAll()
        {
            foreach (Explorable obj in Objects)
            {
                if (!stateKeeper.IsRoomExplored(obj.Id))
                {
                    Explorable explorableObject = obj;
                    stateKeeper.ExploreRoom(obj.Id);

                    if (explorableObject.IsWideCorridor())
                        OpenNearby(explorableObject.Id);
                }
            }
        }

        /// <summary>
        /// Explores each neighbor of id that is not yet explored, and recurses only through wide
        /// corridors. Marking a neighbor before recursing stops cycles. The object id itself is not
        /// marked here.
        /// </summary>
        public void OpenNearby(int id)
        {
            Explorable obj = GetObject(id);

            foreach (var child in obj.ObjectsForOpenning)
            {
                if (!stateKeeper.IsRoomExplored(child.Id))
                {
                    stateKeeper.ExploreRoom(child.Id);

                    if (child.IsWideCorridor())
                        OpenNearby(child.Id);
                }
            }
        }

        /// <summary>
        /// Straight-line distance between the two anchor positions, not between centers: anchors
        /// (10,20) and (13,24) give 5.
        /// </summary>
        public float GetDistanceBetweenRooms(int firstRoomId, int secondRoomId)
        {
            Explorable firstRoom = GetObject(firstRoomId);
            Explorable secondRoom = GetObject(secondRoomId);

            return Vector2.Distance(new Vector2(firstRoom.Position.X, firstRoom.Position.Y),
                                    new Vector2(secondRoom.Position.X, secondRoom.Position.Y));
        }

        /// <summary>
        /// Scans cells 2 to 97 on both axes. A rectangle is claimed when every cell has the wanted
        /// code and is still unclaimed in Canvas; FillRect then marks it, so each shape is
        /// registered once, at the first anchor that fits. Rectangles reach toward lower Y, so a
        /// 2x2 room covering rows 10 and 11 is anchored at row 11. Junction cells are never
        /// claimed.
        /// </summary>
        private void RegisterObjects()
        {
            for (int i = 2; i < 98; i++)
            {
                for (int j = 2; j < 98; j++)
                {
                    if (Former.Canvas[i, j] == 3 && IsRectFilled(3, i, j, 4, 4))
                    {
                        FillRect(3, i, j, 4, 4);
                        Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.Hall, new Pair<int, int>(i, j), new Pair<int, int>(4, 4)));
                    }

                    if (Former.Canvas[i, j] == 7 && IsRectFilled(7, i, j, 4, 4))
                    {
                        FillRect(7, i, j, 4, 4);
                        Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.RombHall, new Pair<int, int>(i, j), new Pair<int, int>(4, 4)));
                    }

                    if (Former.Canvas[i, j] == 2 && IsRectFilled(2, i, j, 2, 2))
                    {
                        FillRect(2, i, j, 2, 2);
                        Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.Room, new Pair<int, int>(i, j), new Pair<int, int>(2, 2)));
                    }

                    if (Former.Canvas[i, j] == 5)
                    {
                        if (IsRectFilled(5, i, j, 2, 4) || IsRectFilled(5, i, j, 4, 2))
                        {
                            // The horizontal shape is tried first. Once it claims its cells, the
                            // vertical test on the same anchor fails, so at most one corridor is
                            // made here.
                            if (IsRectFilled(5, i, j, 4, 2))
                            {
                                FillRect(5, i, j, 4, 2);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideLittleCorridorHoriz, new Pair<int, int>(i, j), new Pair<int, int>(4, 2)));
                                // IdCounter - 1 is the id just given to the corridor, so its
                                // InnerRoom parts are numbered after it.
                                CreateWideHorizCorridorParts(IdCounter - 1, i, j, 1);
                            }
                            if (IsRectFilled(5, i, j, 2, 4))
                            {
                                FillRect(5, i, j, 2, 4);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideLittleCorridorVert, new Pair<int, int>(i, j), new Pair<int, int>(2, 4)));
                                CreateWideVertCorridorParts(IdCounter - 1, i, j, 1);
                            }
                        }
                    }

                    if (Former.Canvas[i, j] == 4)
                    {
                        if (IsRectFilled(4, i, j, 2, 6) || IsRectFilled(4, i, j, 6, 2))
                        {
                            if (IsRectFilled(4, i, j, 6, 2))
                            {
                                FillRect(4, i, j, 6, 2);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideSmallCorridorHoriz, new Pair<int, int>(i, j), new Pair<int, int>(6, 2)));
                                CreateWideHorizCorridorParts(IdCounter - 1, i, j, 2);
                            }
                            if (IsRectFilled(4, i, j, 2, 6))
                            {
                                FillRect(4, i, j, 2, 6);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideSmallCorridorVert, new Pair<int, int>(i, j), new Pair<int, int>(2, 6)));
                                CreateWideVertCorridorParts(IdCounter - 1, i, j, 2);
                            }
                        }
                    }

                    if (Former.Canvas[i, j] == 6)
                    {
                        if (IsRectFilled(6, i, j, 2, 2) || IsRectFilled(6, i, j, 8, 2))
                        {
                            if (IsRectFilled(6, i, j, 8, 2))
                            {
                                FillRect(6, i, j, 8, 2);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideLargeCorridorHoriz, new Pair<int, int>(i, j), new Pair<int, int>(8, 2)));
                                CreateWideHorizCorridorParts(IdCounter - 1, i, j, 3);
                            }
                            if (IsRectFilled(6, i, j, 2, 8))
                            {
                                FillRect(6, i, j, 2, 8);
                                Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.WideLargeCorridorVert, new Pair<int, int>(i, j), new Pair<int, int>(2, 8)));
                                CreateWideVertCorridorParts(IdCounter - 1, i, j, 3);
                            }
                        }
                    }

                    if (Former.Canvas[i, j] == 1)
                    {
                        if (IsRectFilled(1, i, j, 1, 2))
                        {
                            // A strip 1 wide and 2 tall becomes a JunctionHoriz; one 2 wide and 1
                            // tall becomes a JunctionVert.
                            Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.JunctionHoriz, new Pair<int, int>(i, j), new Pair<int, int>(1, 2)));
                        }
                        else if (IsRectFilled(1, i, j, 2, 1))
                        {
                            Objects.Add(new Explorable(IdCounter++, Explorable.NoParent, ExplorableType.JunctionVert, new Pair<int, int>(i, j), new Pair<int, int>(2, 1)));
                        }
                    }
                }
            }

            // Events fire only after the whole scan, so listeners also see the InnerRoom parts.
            foreach (Explorable obj in Objects)
            {
                OnMapObjectCreated(obj.Id, obj.Type, new Pair<int, int>(obj.Position.X, obj.Position.Y), new Pair<int, int>(obj.Size.X, obj.Size.Y));
            }

            OnAllMapObjectsCreated();
        }

        /// <summary>
        /// Parts come after their corridor in Objects, so their ids overwrite the corridor's on
        /// shared cells. A junction touching a wide corridor therefore finds the InnerRoom part,
        /// whose ParentId leads back to the corridor.
        /// </summary>
        private void PrepareTempCanvasToChildCheck()
        {
            for (int i = 2; i < 98; i++)
            {
                for (int j = 2; j < 98; j++)
                {
                    Canvas[i, j] = 0;
                }
            }

            foreach (Explorable obj in Objects)
            {
                for (int i = obj.Position.X; i < (obj.Position.X + obj.Size.X); i++)
                {
                    for (int j = obj.Position.Y; j > (obj.Position.Y - obj.Size.Y); j--)
                    {
                        Canvas[i, j] = obj.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Every branch adds exactly two entries to each side: the junction, and then either the
        /// other side or, when the other side is an InnerRoom, that side's parent.
        /// </summary>
        private void CheckObjectContacts()
        {
            foreach (Explorable obj in Objects)
            {
                // A JunctionVert (Size.X 2) links the objects directly above and below its
                // Position. A JunctionHoriz links those to its left and right.
                if (obj.Type == ExplorableType.JunctionHoriz || obj.Type == ExplorableType.JunctionVert)
                {
                    Explorable First, Second;

                    // After the repaint, junction cells carry the junction's own id, so this
                    // returns obj itself.
                    Explorable junction = GetObject(Canvas[obj.Position.X, obj.Position.Y]);

                    if (obj.Size.X == 2)
                    {
                        First = GetObject(Canvas[obj.Position.X, obj.Position.Y + 1]);
                        Second = GetObject(Canvas[obj.Position.X, obj.Position.Y - 1]);
                    }
                    else
                    {
                        First = GetObject(Canvas[obj.Position.X + 1, obj.Position.Y]);
                        Second = GetObject(Canvas[obj.Position.X - 1, obj.Position.Y]);
                    }

                    // A junction with an empty cell on either side links nothing.
                    if (First == null || Second == null)
                        continue;

                    First.ObjectsForOpenning.Add(junction);
                    Second.ObjectsForOpenning.Add(junction);

                    // Linking to the parent instead of the part means opening one side opens the
                    // whole wide corridor, whose own list holds its parts.
                    if (First.Type == ExplorableType.InnerRoom && Second.Type == ExplorableType.InnerRoom)
                    {
                        Explorable parentOfFirst = GetObject(First.ParentId);
                        Explorable parentOfSecond = GetObject(Second.ParentId);

                        First.ObjectsForOpenning.Add(parentOfSecond);
                        Second.ObjectsForOpenning.Add(parentOfFirst);
                    }
                    else if (First.Type == ExplorableType.InnerRoom)
                    {
                        Explorable parentOfFirst = GetObject(First.ParentId);
                        Second.ObjectsForOpenning.Add(parentOfFirst);
                        First.ObjectsForOpenning.Add(Second);
                    }
                    else if (Second.Type == ExplorableType.InnerRoom)
                    {
                        Explorable parentOfSecond = GetObject(Second.ParentId);
                        First.ObjectsForOpenning.Add(parentOfSecond);
                        Second.ObjectsForOpenning.Add(First);
                    }
                    else
                    {
                        First.ObjectsForOpenning.Add(Second);
                        Second.ObjectsForOpenning.Add(First);
                    }
                }
            }

            // Count / 2 is the number of junctions touching a plain object: 3 junctions leave 6
            // entries and report 3. For a wide corridor, the count also includes its parts.
            foreach (Explorable obj in Objects)
                OnRoomCreated(obj.Id, obj.Type, obj.ObjectsForOpenning.Count / 2);

            OnAllRoomsCreated();
        }

        /// <summary>
        /// Null for an unknown id, including 0.
        /// </summary>
        private Explorable GetObject(int id)
        {
            return Objects.SingleOrDefault(obj => obj.Id == id);
        }

        /// <summary>
        /// Makes the 2x2 InnerRoom parts of a horizontal wide corridor and links them from it. One
        /// part sits at stX+2 in a 4-wide corridor. Two parts, with step 4, sit at stX and stX+4 in
        /// a 6-wide one. Three parts, with step 3, sit at stX, stX+3 and stX+6 in an 8-wide one.
        /// </summary>
        private void CreateWideHorizCorridorParts(int parentId, int stX, int stY, int partsNum)
        {
            Explorable parent = GetObject(parentId);

            int step = 1;

            switch (partsNum)
            {
                case 2:
                    step = 4;
                    break;
                case 3:
                    step = 3;
                    break;
            }

            if (partsNum == 1)
            {
                Explorable part = new Explorable(IdCounter++, parentId, ExplorableType.InnerRoom, new Pair<int, int>(stX + 2, stY), new Pair<int, int>(2, 2));
                parent.ObjectsForOpenning.Add(part);
                Objects.Add(part);
                return;
            }

            for (int i = stX; i < (stX + step * partsNum); i += step)
            {
                Explorable part = new Explorable(IdCounter++, parentId, ExplorableType.InnerRoom, new Pair<int, int>(i, stY), new Pair<int, int>(2, 2));
                parent.ObjectsForOpenning.Add(part);
                Objects.Add(part);
            }
        }

        /// <summary>
        /// Vertical counterpart that steps toward lower Y: one part at stY, two at stY and stY-4,
        /// three at stY, stY-3 and stY-6.
        /// </summary>
        private void CreateWideVertCorridorParts(int parentId, int stX, int stY, int partsNum)
        {
            Explorable parent = GetObject(parentId);

            int step = 1;

            switch (partsNum)
            {
                case 2:
                    step = 4;
                    break;
                case 3:
                    step = 3;
                    break;
            }

            if (partsNum == 1)
            {
                Explorable part = new Explorable(IdCounter++, parentId, ExplorableType.InnerRoom, new Pair<int, int>(stX, stY), new Pair<int, int>(2, 2));
                parent.ObjectsForOpenning.Add(part);
                Objects.Add(part);
                return;
            }

            for (int i = stY; i > (stY - step * partsNum); i -= step)
            {
                Explorable part = new Explorable(IdCounter++, parentId, ExplorableType.InnerRoom, new Pair<int, int>(stX, i), new Pair<int, int>(2, 2));
                parent.ObjectsForOpenning.Add(part);
                Objects.Add(part);
            }
        }

        /// <summary>
        /// True only when every cell of the rectangle, from stY down through stY-height+1, has the
        /// code in the shell grid and is unclaimed in Canvas.
        /// </summary>
        private bool IsRectFilled(int filledWith, int stX, int stY, int width, int height)
        {
            for (int i = stX; i < (stX + width); i++)
            {
                for (int j = stY; j > (stY - height); j--)
                {
                    if (Former.Canvas[i, j] != filledWith || Canvas[i, j] != 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Marks the cells as claimed with the code. Any nonzero value blocks later IsRectFilled
        /// checks on those cells.
        /// </summary>
        private void FillRect(int fillWith, int stX, int stY, int width, int height)
        {
            for (int i = stX; i < (stX + width); i++)
            {
                for (int j = stY; j > (stY - height); j--)
                {
                    Canvas[i, j] = fillWith;
                }
            }
        }
    }
}
