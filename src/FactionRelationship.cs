using System.Collections.Generic;
using System.IO;

/// <summary>
/// The factions of a map (trade guilds, the shipwrights, the carrot) and how far the player's
/// relationship with each has come, saved with the map.
/// </summary>
public class FactionRelationship
{
    public Dictionary<string, Faction> availableFactions = new Dictionary<string, Faction>();

    public class Faction
    {
        public string id;
        public string name;
        public List<RelationshipLevel> relationshipTiers;
        /// <summary>
        /// How many tiers have been reached: 0 before the first, relationshipTiers.Count at the top.
        /// </summary>
        public int relationshipLevel;

        public Faction(string _id, string _name, List<RelationshipLevel> _relationshipTiers)
        {
            id = _id;
            name = _name;
            relationshipTiers = _relationshipTiers;
        }

        /// <summary>
        /// A tier: its name and description keys and the score needed to reach it.
        /// </summary>
        public class RelationshipLevel
        {
            public string nameKey;
            public string descriptionKey;
            public int requiredScore;

            public RelationshipLevel(string _nameKey, string _descriptionKey, int _requiredScore)
            {
                nameKey = _nameKey;
                descriptionKey = _descriptionKey;
                requiredScore = _requiredScore;
            }
        }

        /// <summary>
        /// What a gain of reputation did, for the progress panel.
        /// </summary>
        public class ReputationIncreaseResult
        {
            public int amount;
            public int scoreBefore;
            public int scoreAfter;
            public bool reachedNewRep;
            public RelationshipLevel repLevel;
        }
    }

    public void Write(BinaryWriter writer)
    {
        writer.Write(availableFactions.Count);
        foreach (Faction faction in availableFactions.Values)
        {
            writer.Write(faction.id);
            writer.Write(faction.name);
            writer.Write(faction.relationshipLevel);
            writer.Write(faction.relationshipTiers.Count);
            foreach (Faction.RelationshipLevel tier in faction.relationshipTiers)
            {
                writer.Write(tier.nameKey);
                writer.Write(tier.descriptionKey);
                writer.Write(tier.requiredScore);
            }
        }
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        availableFactions = new Dictionary<string, Faction>();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string id = reader.ReadString();
            string name = reader.ReadString();
            int level = reader.ReadInt32();
            int tierCount = reader.ReadInt32();
            List<Faction.RelationshipLevel> tiers = new List<Faction.RelationshipLevel>();
            for (int t = 0; t < tierCount; t++)
            {
                tiers.Add(new Faction.RelationshipLevel(reader.ReadString(), reader.ReadString(), reader.ReadInt32()));
            }
            availableFactions.Add(id, new Faction(id, name, tiers) { relationshipLevel = level });
        }
    }
}
