/// <summary>
/// Groups string constants, among them level, star count, chest, rate-pop and share flags, in an
/// abstract class that can't be instantiated. Code using them sees only the string values, and
/// several differ from their constant names: ShareStage is "ShareIndex" and FBShareOnce is
/// "FBShare". Renaming a constant leaves the key unchanged, but editing its value gives a different
/// key.
/// </summary>
public abstract class RecordKey
{
	public const string Level = "Level";

	public const string StarCount = "StarCount";

	public const string StarChestTopId = "StarChestTopId";

	public const string LevelChestTopId = "LevelChestTopId";

	public const string CastleCollectChapterIndex = "CastleCollectChapterIndex";

	public const string VersionRun = "VersionRun";

	public const string QuCmpl = "QuCmpl";

	public const string HaveClickRate = "HaveClickRate";

	public const string HaveClickEmailWithRate = "HaveClickEmailWithRate";

	public const string RateAPopTime = "RateAPopTime";

	public const string RateBPopTime = "RateBPopTime";
    
	public const string NotificationRequestPop = "NotificationRequestPop";

	public const string HaveClickRateOnSeting = "HaveClickRateOnSeting";

	public const string HaveShowRateOnFirstLevel = "HaveShowRateOnLevel18";

	public const string HaveShowRateOnSecondLevel = "HaveShowRateOnLevel33";

	public const string HaveBuyGiftPack = "HaveBuyGiftPack";

	public const string LastFullLifeTime = "LastFullLifeTime";

	public const string LastFullPopStarterPackDate = "LastFullPopStarterPackDate";

	public const string FBShareOnce = "FBShare";

	public const string TwitterShareOnce = "TwitterShare";

	public const string ShareStage = "ShareIndex";
}
