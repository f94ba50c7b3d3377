/// <summary>
/// Builds a ShipData with fixed stats for a given ship type. A switch sets per-type crew, steering,
/// reload, speed, acceleration, storage, turn rate and base price, and the structure and final sale
/// price are then derived from those values.
/// </summary>
public static class ShipGenerator
{

	public static ShipData GenerateShip(ShipData.SHIP_TYPE shipType)
	{
		int maxCrew = 0;
		int maxSlots = 0;
		int maxReloadTime = 0;
		int maxSteering = 0;
		int maxStructure = 0;
		float maxSpeed = 0;
		float maxAcceleration = 0;
		int storageSize = 0;
		int baseSalePrice = 0;
		// The applicant count depends on the numeric value of the enum: 3 plus the value for
		// negative types, 1 plus the value otherwise.
		short maxCrewApplicants = 1;

		//Give max crew applicants based on number of same size ones you can have max
		if (shipType < 0)
			maxCrewApplicants = (short)(3 + (short)shipType);
		else
			maxCrewApplicants = (short)(1 + (short)shipType);

		// Default turn rate for any type whose case does not override it.
		float turnRate = 30f;

		//Initialize the data of the ship to be created
		switch (shipType)
		{
			case ShipData.SHIP_TYPE.STARTER:
				maxCrew = 4;
				// STARTER is the only case that sets maxSlots; every other type keeps 0.
				maxSlots = 1;
				maxReloadTime = 2;
				maxSteering = 4;
				turnRate = 45f;
				baseSalePrice = 100;

				maxSpeed = 0.22f;
				maxAcceleration = 3f;
				storageSize = 1;
				break;
			case ShipData.SHIP_TYPE.TINY:
				turnRate = 40f;
				maxCrew = 6;
				maxReloadTime = 3;
				maxSteering = 6;

				maxSpeed = 0.5f;
				maxAcceleration = 8f;
				baseSalePrice = 300;
				storageSize = 2;
				break;
			case ShipData.SHIP_TYPE.VERY_SMOL:
				maxCrew = 8;
				maxReloadTime = 5;
				maxSteering = 10;

				maxSpeed = 0.75f;
				maxAcceleration = 15f;
				baseSalePrice = 600;
				storageSize = 3;
				break;
			case ShipData.SHIP_TYPE.SMOL:
				maxCrew = 12;
				maxReloadTime = 4;
				maxSteering = 14;

				maxSpeed = 1f;
				maxAcceleration = 25f;
				storageSize = 4;
				baseSalePrice = 1200;
				break;
			case ShipData.SHIP_TYPE.MEDIUM:
				maxCrew = 16;

				maxSpeed = 1.25f;
				maxAcceleration = 50f;
				maxReloadTime = 5;
				maxSteering = 25;
				baseSalePrice = 2400;
				storageSize = 5;
				break;
			case ShipData.SHIP_TYPE.LARGE:
				maxCrew = 20;
				maxSpeed = 1.4f;
				maxAcceleration = 112f;
				maxReloadTime = 20;
				maxSteering = 40;
				baseSalePrice = 4800;
				storageSize = 6;
				break;
			case ShipData.SHIP_TYPE.YUGE:
				maxCrew = 24;
				maxSpeed = 1.5f;
				maxAcceleration = 250f;
				maxReloadTime = 35;
				maxSteering = 70;
				baseSalePrice = 9000;
				storageSize = 7;
				break;
			case ShipData.SHIP_TYPE.YELLOWZONE:
				maxCrew = 10;
				maxSpeed = 1.25f;
				maxAcceleration = 500f;
				maxReloadTime = 12;
				maxSteering = 24;
				baseSalePrice = 7500;
				storageSize = 7;
				turnRate = 70f;
				break;
			case ShipData.SHIP_TYPE.REDZONE:
				maxCrew = 12;
				maxSpeed = 0.1f;
				maxAcceleration = 100f;
				maxReloadTime = 16;
				maxSteering = 32;
				turnRate = 40f;
				baseSalePrice = 2500;
				storageSize = 5;
				break;
			case ShipData.SHIP_TYPE.LIGHTBLUEZONE:
				maxCrew = 30;
				turnRate = 20f;
				maxSpeed = 1.5f;
				maxAcceleration = 350f;
				maxReloadTime = 50;
				maxSteering = 100;
				baseSalePrice = 10000;
				storageSize = 5;
				break;
		}
			// A type that matches no case reaches this point with zero crew, steering and
			// acceleration, so its structure is 0. Example: STARTER gives 4 * 3 + 4 = 16.
			maxStructure = maxCrew * 3 + maxSteering;
			// The sale price grows with acceleration, crew and applicant count. Example: STARTER
			// with one applicant gives 100 + (3 + 40) * 1 = 143.
			baseSalePrice += ((int)maxAcceleration + maxCrew * 10) * maxCrewApplicants;

			ShipData sd = new ShipData(shipType, maxCrew, maxSlots, maxReloadTime, maxSteering, maxStructure, 0, maxAcceleration, maxSpeed, storageSize, baseSalePrice, turnRate);
			return sd;
	}

}
