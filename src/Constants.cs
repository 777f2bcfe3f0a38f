/*
 * Holds the game's shared enums and AdventuresData, a read-only bundle describing one adventure's
 * goal, reward and messages.
 */
using UnityEngine;

public static class Constants
{
	public enum GameType { kGameTypeNormal, kGameTypeAdventures, kGameTypeBattles};
	public enum GameState { kGameStateNotStarted, kGameStateStarted, kGameStatePaused, kGameStateEnded};
	public enum PlayerState { kPlayerIdle, kPlayerWalking, kPlayerRunning, kPlayerJumpingUp, kPlayerJumpingDown, kPlayerAttacking, kPlayerTakingDamage, kPlayerDead };
	public enum EnemyState { kEnemyFree, kEnemyIdle, kEnemyRunning, kEnemyDead, kEnemyChangingDirection, kEnemyAttacking };
	public enum CameraState { kCameraStarting, kCameraBack, kCameraTop, kCameraRotating};
	/// <summary>
	/// Values are numbered from 0 in the listed order, so kEnemyMale is 1 and kEnemyDolphin is 9;
	/// Controller's kill total covers type numbers 1 to 9.
	/// </summary>
	public enum EnemyType { kEnemyNone, kEnemyMale, kEnemyFemaleSwimmer, kEnemyFemaleBeach, kEnemyFemaleLand, kEnemySmallShark, kEnemyBigShark, kEnemyEagle, kEnemyTurtle, kEnemyDolphin, kEnemyOrca, kEnemyOctopus};
	public enum AdventuresPanelType { kAdventuresPanelStart, kAdventuresPanelFailed, kAdventuresPanelCompleted };
	public enum ExtraType { kExtraNone, kExtraMate, kExtraOnLand, kExtraOnWater, kExtraOnBeach};

	/// <summary>
	/// Fields are private and set only by the constructor, and the getter methods expose them. The
	/// arrays are returned as stored, so a caller changing an element changes this struct's data.
	/// </summary>
	public struct AdventuresData
    {
		string msg;
		string heading;
		string description;
		/// <summary>
		/// In the data Controller builds, both arrays hold one element: the target type and the
		/// kills required of it.
		/// </summary>
		EnemyType[] targetType;
		int[] killCount;
		int bonusValue;
		ExtraType extraType;
		int extraCount;

		/// <summary>
		/// Arguments come in a different order from the fields, with msg last, so callers must pass
		/// them in this order.
		/// </summary>
		public AdventuresData(string heading, string description, int[] killCount, int bonusValue, EnemyType[] targetType, ExtraType extraType, int extraCount, string msg)
		{
			this.heading = heading;
			this.description = description;
			this.killCount = killCount;
			this.bonusValue = bonusValue;
			this.targetType = targetType;
			this.extraType = extraType;
			this.extraCount = extraCount;
			this.msg = msg;
		}

		public string Heading()
        {
			return this.heading;
        }

		public string Description()
        {
			return this.description;
        }

		public int[] KillCount()
        {
			return this.killCount;
        }

		public int BonusValue()
        {
			return this.bonusValue;
        }

		public EnemyType[] TargetType()
        {
			return this.targetType;
        }

		public ExtraType Extra()
        {
			return this.extraType;
        }

		public int ExtraCount()
        {
			return this.extraCount;
        }

		public string GetMessage()
        {
			return this.msg;
        }
    }

}
