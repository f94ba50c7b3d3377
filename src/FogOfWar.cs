using System.IO;
using UnityEngine;

/// <summary>
/// The world map's fog. Its data, which map cells the player has seen, is the RevealMap kept in
/// the session's GameMap and saved with it.
/// </summary>
public class FogOfWar : MonoBehaviour
{
    /// <summary>
    /// A width by height grid of cells, each revealed or still fogged; cell (x, y) is at
    /// x + y * width.
    /// </summary>
    public class RevealMap
    {
        public int width;
        public int height;
        public bool[] revealed;

        public RevealMap(int _width, int _height)
        {
            width = _width;
            height = _height;
            revealed = new bool[width * height];
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(width);
            writer.Write(height);
            for (int i = 0; i < revealed.Length; i++)
            {
                writer.Write(revealed[i]);
            }
        }

        /// <summary>
        /// Replaces the size and cells with the saved ones.
        /// </summary>
        public void Load(BinaryReader reader, int saveVer)
        {
            width = reader.ReadInt32();
            height = reader.ReadInt32();
            revealed = new bool[width * height];
            for (int i = 0; i < revealed.Length; i++)
            {
                revealed[i] = reader.ReadBoolean();
            }
        }
    }

    /// <summary>
    /// Map units covered by one cell of the reveal map.
    /// </summary>
    public const int CELL_SIZE = 33;

    private RevealMap revealMap;

    /// <summary>
    /// Shows the session's fog; a map that has none yet gets a fully fogged one of its size.
    /// </summary>
    public void LoadRevealMap(ref RevealMap map)
    {
        if (map == null)
        {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            map = new RevealMap(gameMap.GetMapW() / CELL_SIZE + 1, gameMap.GetMapH() / CELL_SIZE + 1);
        }
        revealMap = map;
    }

    /// <summary>
    /// Every revealer on the map lifts the fog within its sight of its map position.
    /// </summary>
    void Update()
    {
        if (revealMap == null)
        {
            return;
        }
        foreach (Revealer revealer in FindObjectsOfType<Revealer>())
        {
            Vector2 pos = (revealer.transform as RectTransform).anchoredPosition;
            int reach = revealer.sight / CELL_SIZE;
            int cx = (int)(pos.x / CELL_SIZE);
            int cy = (int)(pos.y / CELL_SIZE);
            for (int y = Mathf.Max(0, cy - reach); y <= Mathf.Min(revealMap.height - 1, cy + reach); y++)
            {
                for (int x = Mathf.Max(0, cx - reach); x <= Mathf.Min(revealMap.width - 1, cx + reach); x++)
                {
                    if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= reach * reach)
                    {
                        revealMap.revealed[x + y * revealMap.width] = true;
                    }
                }
            }
        }
    }
}
