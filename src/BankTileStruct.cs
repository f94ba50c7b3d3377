using System.IO;
using UnityEngine;

[System.Serializable]
public class BankTileStruct : IslandTileStruct
{
    public double investment; //How much money do you have in the bank
    public int creditScore;
    public float interestRate; //At what rate your money grows while you have something stored in the bank

    /// <summary>
    /// The weekly rate is drawn from this range and is a multiplier, so 1.05 means up to 5%.
    /// </summary>
    public const float MIN_RATE = 1.01f;
    public const float MAX_RATE = 1.05f;
    public const int MAX_INVESTMENT = 2000000000;
    public const float BANKRUPCY_BEGINNING_VALUE = -0.00001f;

    public BankTileStruct()
    {

    }

    /// <summary>
    /// A new bank starts with a random rate right away rather than a zero one.
    /// </summary>
    public BankTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        RefreshRate();
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        investment = reader.ReadDouble();
        creditScore = reader.ReadInt32();
        interestRate = reader.ReadSingle();
        // Clamps old saves that stored more than the cap.
        if (investment > MAX_INVESTMENT)
        {
            investment = MAX_INVESTMENT;
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(investment);
        writer.Write(creditScore);
        writer.Write(interestRate);
    }

    public override void NewDay(int dayNum)
    {
        if (investment > 0)
        {
            // Only a positive balance grows, and only a fifth of the rate each day. For example a
            // 1.05 rate adds 1% per day.
            investment *= 1 + (interestRate - 1) / 5;
        }

        //Prevent the investment from going over int value
        if (investment > MAX_INVESTMENT)
        {
            investment = MAX_INVESTMENT;
        }
        if (investment < -MAX_INVESTMENT)
        {
            investment = -MAX_INVESTMENT;
        }

        //Once a week, only at the beginning of week, refresh the rates
        if (dayNum == 0)
        {
            // The banking skill value is passed in, but RefreshRate ignores its argument.
            RefreshRate(Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BANKING_SKILL_ID].getPercentageBasedOnLevelEffects());
        }
    }

    private void RefreshRate(float extra = 0f)
    {
        interestRate = UnityEngine.Random.Range(MIN_RATE, MAX_RATE);
    }
}
