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
}
