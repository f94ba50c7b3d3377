using System.IO;

/// <summary>
/// The player's purse: gold and guild tickets. Each change is announced on the "resources" channel
/// as a "resource" message: data 0 is the type, 1 the change (negative for a cost) and 2 the new
/// value.
/// </summary>
public class ResourceHolder
{
    public const string RESOURCES_CHANNEL = "resources";
    public const string RESOURCE_CHANGED_KEY = "resource";

    public enum RESOURCE_TYPE
    {
        GOLD,
        GUILD_TICKET,
    }

    private int gold;
    private int guildTickets;

    public ResourceHolder(int _gold)
    {
        gold = _gold;
    }

    public ResourceHolder(BinaryReader reader, int saveVer)
    {
        gold = reader.ReadInt32();
        guildTickets = reader.ReadInt32();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(gold);
        writer.Write(guildTickets);
    }

    public int GetValue(RESOURCE_TYPE type)
    {
        return type == RESOURCE_TYPE.GOLD ? gold : guildTickets;
    }

    public bool HasMoney(double amount)
    {
        return gold >= amount;
    }

    /// <summary>
    /// Adds amount to the gold (negative to spend), as every caller passes it.
    /// </summary>
    public void ChangeMoneyBy(int amount)
    {
        ChangeResourceBy(RESOURCE_TYPE.GOLD, -amount);
    }

    /// <summary>
    /// Takes amount as a cost (MansionDisplay.Purchase passes its positive costs here).
    /// </summary>
    public void ChangeResourceBy(RESOURCE_TYPE type, int amount)
    {
        if (type == RESOURCE_TYPE.GOLD)
        {
            gold -= amount;
            // The player's gold gained counts toward the gold goal (GatherGoldWincondition).
            GameSession session = Profile.getInstance().activeSession;
            if (amount < 0 && session != null && session.resources == this && session.currentMap != null)
            {
                session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.GET_RICH)?.AddToProgress(-amount);
            }
        }
        else
        {
            guildTickets -= amount;
        }
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(RESOURCE_CHANGED_KEY);
        message.data[0] = type;
        message.data[1] = -amount;
        message.data[2] = GetValue(type);
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(RESOURCES_CHANNEL, message);
    }
}
