/// <summary>
/// Button contexts of the title menu; UNLOCKSTAGE opens the unlock offer.
/// </summary>
public enum PlayButtonAction {
	START_KIDS,
	START_ADULTS,
	SKIP,
	UNLOCKSTAGE = 777
}

/// <summary>
/// The stage button context that opens the unlock offer instead of a stage.
/// </summary>
public enum StageButtonAction {
	UNLOCKSTAGE = 777
}

/// <summary>
/// Unlock overlay button contexts: buy the full version, or restore earlier purchases.
/// </summary>
public enum UnlockOverlayAction {
	FULL_VERSION = 7,
	RESTORE_TRANSACTIONS = 9
}
