/*
 * Supplies default display text as public string fields on a Language subclass, one field per text
 * ID, grouped into regions by screen or feature. Each value is a template rather than finished
 * text. [INSERT] marks a slot for a value filled in at runtime, and a bracketed field name such as
 * [ID_ICON_MEDAL] stands for the text of another field in this class. Pipe-separated lists hold
 * alternative forms, and rich-text tags set sprites, sizes, colours and line breaking. The class
 * declares no methods, so these fields are plain data, and the constructor only hands a prefix and
 * a display name to the Language base.
 */
using System;
using System.Linq;

/// <summary>
/// Every member is a public string field with an initialiser, apart from the one constructor at the
/// end. Field names double as the IDs that bracketed references inside other values use. The
/// compiler never checks names written inside string literals, so renaming a field, or mistyping a
/// bracketed name, still builds but leaves the reference pointing at a name that no longer exists.
/// </summary>
public class LanguageDefault : Language
{
	// TIMERS AND COUNTDOWN STRINGS
    #region AUTO GENERATED STRINGS! DO NOT ALTER!
	public string PLURAL_WEEK = "[INSERT]weeks|[INSERT]week|[INSERT]weeks";
	/// <summary>
	/// PLURAL_ fields hold three forms split by the pipe character. Here the middle form uses the
	/// singular word ("day") and the two outer forms use the plural ("days"). Each form carries its
	/// own [INSERT] slot, so the number's position can differ between forms. Keep the count and
	/// order of forms unchanged when editing, because the forms are told apart only by their
	/// position in the list.
	/// </summary>
	public string PLURAL_DAY = "[INSERT]days|[INSERT]day|[INSERT]days";
	public string PLURAL_HOUR = "[INSERT]hours|[INSERT]hour|[INSERT]hours";
	public string PLURAL_MINUTE = "[INSERT]minutes|[INSERT]minute|[INSERT]minutes";
	public string PLURAL_SECOND = "[INSERT]seconds|[INSERT]second|[INSERT]seconds";
	/// <summary>
	/// TIMER variants put the unit in a sub tag, so it renders as a subscript right after the
	/// number. For example, 3 in the slot of the first form reads as 3 followed by a subscript
	/// "wks", with no space between them.
	/// </summary>
	public string PLURAL_TIMER_WEEK = "[INSERT]<sub>wks</sub>|[INSERT]<sub>wk</sub>|[INSERT]<sub>wks</sub>";
	public string PLURAL_TIMER_DAY = "[INSERT]<sub>dys</sub>|[INSERT]<sub>day</sub>|[INSERT]<sub>dys</sub>";
	public string PLURAL_TIMER_HOUR = "[INSERT]<sub>hrs</sub>|[INSERT]<sub>hr</sub>|[INSERT]<sub>hrs</sub>";
	public string PLURAL_TIMER_MINUTE = "[INSERT]<sub>mins</sub>|[INSERT]<sub>min</sub>|[INSERT]<sub>mins</sub>";
	/// <summary>
	/// All three forms of the seconds unit are the same "sec", so which form gets picked makes no
	/// visible difference for seconds.
	/// </summary>
	public string PLURAL_TIMER_SECOND = "[INSERT]<sub>sec</sub>|[INSERT]<sub>sec</sub>|[INSERT]<sub>sec</sub>";
	/// <summary>
	/// SHORT variants cut each unit to a single subscript letter, and all three forms are
	/// identical. For example, 5 in the slot reads as 5 followed by a subscript "d".
	/// </summary>
	public string PLURAL_TIMER_WEEK_SHORT = "[INSERT]<sub>w</sub>|[INSERT]<sub>w</sub>|[INSERT]<sub>w</sub>";
	public string PLURAL_TIMER_DAY_SHORT = "[INSERT]<sub>d</sub>|[INSERT]<sub>d</sub>|[INSERT]<sub>d</sub>";
	public string PLURAL_TIMER_HOUR_SHORT = "[INSERT]<sub>h</sub>|[INSERT]<sub>h</sub>|[INSERT]<sub>h</sub>";
	public string PLURAL_TIMER_MINUTE_SHORT = "[INSERT]<sub>m</sub>|[INSERT]<sub>m</sub>|[INSERT]<sub>m</sub>";
	public string PLURAL_TIMER_SECOND_SHORT = "[INSERT]<sub>s</sub>|[INSERT]<sub>s</sub>|[INSERT]<sub>s</sub>";
	/// <summary>
	/// A single template with no pipe separator. The slot is followed by a space and then "LEFT",
	/// which a size tag shrinks by a signed offset of -0.75.
	/// </summary>
	public string ID_DAILY_BLUEPRINTS_LEFT = "[INSERT] <size=-0.75>LEFT</size>";
    #endregion
    /// <summary>
    /// A sprite tag that names a sprite asset and a sprite within it. Other values embed it by name
    /// as [ID_ICON_BLUEPRINT], including PLURAL_BLUEPRINTS_SHORT and the store help texts, so
    /// changing the icon here changes it in each of those places at once.
    /// </summary>
    public string ID_ICON_BLUEPRINT = "<sprite=\"BlueprintIcon01\" name=\"Blueprint\">";
    public string PLURAL_BLUEPRINTS = "[INSERT]Blueprints|[INSERT]Blueprint|[INSERT]Blueprints";
    /// <summary>
    /// Each form starts with [ID_ICON_BLUEPRINT], the field declared two lines up, and has no word
    /// after the slot. For example, 4 in the slot reads as the blueprint sprite followed by 4, the
    /// same in every form.
    /// </summary>
    public string PLURAL_BLUEPRINTS_SHORT = "[ID_ICON_BLUEPRINT][INSERT]|[ID_ICON_BLUEPRINT][INSERT]|[ID_ICON_BLUEPRINT][INSERT]";
    // ICONS
    public string PLURAL_RANK = "-|[INSERT]<sup>st</sup>|[INSERT]<sup>nd</sup>|[INSERT]<sup>rd</sup>|[INSERT]<sup>th</sup>";
    /// <summary>
    /// Holds a single form with no pipe separator, unlike the three-form plurals. PLURAL_RANK just
    /// above is different again: it has five forms, a bare "-" first, then the number followed by
    /// st, nd, rd or th in a sup tag.
    /// </summary>
    public string PLURAL_MAYHEM = "[INSERT]Mayhem";
	/// <summary>
	/// SPECIAL_ values start with the key DEFAULT and its template, then alternate a key and its
	/// template. Read in pairs, keys 1, 2 and 3 give st, nd and rd, while keys 11, 12 and 13 give
	/// th, like the DEFAULT entry. This keeps 11th, 12th and 13th listed apart from 1st, 2nd and
	/// 3rd. Keys and templates must stay in step: removing a single item shifts every later key
	/// onto the wrong template.
	/// </summary>
	public string SPECIAL_PLACE = "DEFAULT|[INSERT]<sup>th</sup>|1|[INSERT]<sup>st</sup>|2|[INSERT]<sup>nd</sup>|3|[INSERT]<sup>rd</sup>|11|[INSERT]<sup>th</sup>|12|[INSERT]<sup>th</sup>|13|[INSERT]<sup>th</sup>";
    /// <summary>
    /// Coin sprite from the same asset as the gem icon, differing only in sprite name. The coin
    /// ID_ICON_VALUE_ and PLURAL_ICON_ fields below, and several store help texts, embed it as
    /// [ID_ICON_CURRENCYCOINS].
    /// </summary>
    public string ID_ICON_CURRENCYCOINS = "<sprite=\"InlineIcons01\" name=\"Coin\">";
    /// <summary>
    /// Puts the icon straight before the value with no space or word. For example, 250 in the slot
    /// reads as the coin sprite followed by 250.
    /// </summary>
    public string ID_ICON_VALUE_CURRENCYCOINS = "[ID_ICON_CURRENCYCOINS][INSERT]";
    /// <summary>
    /// A heading form with no [INSERT] slot: just the coin icon followed by a fixed word.
    /// </summary>
    public string ID_ICON_VALUE_HEADING_CURRENCYCOINS = "[ID_ICON_CURRENCYCOINS]Coins";
    public string PLURAL_CURRENCYCOINS = "[INSERT]Coins|[INSERT]Coin|[INSERT]Coins";
    /// <summary>
    /// A nobr tag wraps each form, so the icon, number and word stay on one line. This SHORT field
    /// and the PLURAL_ICON_CURRENCYCOINS below hold identical text. PLURAL_CURRENCYCOINS above has
    /// no nobr tag.
    /// </summary>
    public string PLURAL_ICON_SHORT_CURRENCYCOINS = "<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coins</nobr>|<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coin</nobr>|<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coins</nobr>";
    public string PLURAL_ICON_CURRENCYCOINS = "<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coins</nobr>|<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coin</nobr>|<nobr>[ID_ICON_CURRENCYCOINS][INSERT]Coins</nobr>";
    /// <summary>
    /// The energy icon uses a different sprite asset from coins and gems, which both draw from the
    /// same asset.
    /// </summary>
    public string ID_ICON_CURRENCYENERGY = "<sprite=\"ReviveIcon01\" name=\"ReviveIcon01\">";
    public string ID_ICON_VALUE_CURRENCYENERGY = "[ID_ICON_CURRENCYENERGY][INSERT]";
    public string ID_ICON_VALUE_HEADING_CURRENCYENERGY = "<nobr>[ID_ICON_CURRENCYENERGY]Energy</nobr>";
    /// <summary>
    /// All three energy forms are identical and wrapped in nobr. The coin and gem plurals switch
    /// between singular and plural words instead.
    /// </summary>
    public string PLURAL_CURRENCYENERGY = "<nobr>[INSERT]Energy</nobr>|<nobr>[INSERT]Energy</nobr>|<nobr>[INSERT]Energy</nobr>";
    public string PLURAL_ICON_SHORT_CURRENCYENERGY = "<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>|<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>|<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>";
    public string PLURAL_ICON_CURRENCYENERGY = "<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>|<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>|<nobr>[ID_ICON_CURRENCYENERGY][INSERT]Energy</nobr>";
    /// <summary>
    /// Gem sprite from the same asset as ID_ICON_CURRENCYCOINS, differing only in the sprite name.
    /// </summary>
    public string ID_ICON_CURRENCYGEMS = "<sprite=\"InlineIcons01\" name=\"Gem\">";
    public string ID_ICON_VALUE_CURRENCYGEMS = "[ID_ICON_CURRENCYGEMS][INSERT]";
    public string ID_ICON_VALUE_HEADING_CURRENCYGEMS = "<nobr>[ID_ICON_CURRENCYGEMS]Gems</nobr>";
    /// <summary>
    /// Gem forms switch between "Gem" and "Gems", and each form is wrapped in nobr. The SHORT and
    /// full icon variants below hold identical text.
    /// </summary>
    public string PLURAL_CURRENCYGEMS = "<nobr>[INSERT]Gems</nobr>|<nobr>[INSERT]Gem</nobr>|<nobr>[INSERT]Gems</nobr>";
    public string PLURAL_ICON_SHORT_CURRENCYGEMS = "<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gems</nobr>|<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gem</nobr>|<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gems</nobr>";
    public string PLURAL_ICON_CURRENCYGEMS = "<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gems</nobr>|<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gem</nobr>|<nobr>[ID_ICON_CURRENCYGEMS][INSERT]Gems</nobr>";

    #region MEDAL STRINGS
    /// <summary>
    /// Same text as ID_LEVEL_LOCKED_POPUP_HEADING, with one slot before "Locked!". The two are
    /// separate fields, so editing one does not change the other.
    /// </summary>
    public string ID_MEDAL_REQUIRED_UNLOCK_POPUP_HEADING = "[INSERT] Locked!";
    /// <summary>
    /// Holds two [INSERT] slots in reading order: one after "Earn" and one inside the nobr group
    /// before "missions!".
    /// </summary>
    public string ID_MEDAL_REQUIRED_UNLOCK_POPUP_INFO = "Earn [INSERT] to unlock the <nobr>[INSERT] missions!</nobr>";
    public string ID_SURVIVAL_MODE_LOCKED = "Survival Mode Locked!";
    /// <summary>
    /// References [ID_ICON_MEDAL], which is declared further down in the RAID STRINGS region.
    /// Declaration order does not matter here, because the reference is text inside a string, not
    /// C# code. The icon and slot are enlarged together by +1.5, and so is the mode name.
    /// </summary>
    public string ID_SURVIVAL_MODE_LOCKED_INFO = "Earn <size=+1.5>[ID_ICON_MEDAL][INSERT]</size> to unlock <size=+1.5><nobr>Survival Mode!</nobr></size>";
    #endregion

    #region LOCKED LEVEL STRINGS
    /// <summary>
    /// The medal icon is shrunk by -1 and the slot follows at normal size. This is the same
    /// icon-then-value pattern as the currency ID_ICON_VALUE_ fields.
    /// </summary>
    public string ID_MEDAL_REQUIRED_UNLOCK = "<size=-1>[ID_ICON_MEDAL]</size>[INSERT]";
    public string ID_MEDAL_REQUIRED_HEADING = "Unlocks in";
    /// <summary>
    /// Starts with a newline, so the words begin on a fresh line wherever this text is placed after
    /// other text.
    /// </summary>
    public string ID_LEVEL_UNLOCK_NOW = "\nUnlock Now!";
    public string ID_LEVEL_LOCKED_POPUP_HEADING = "[INSERT] Locked!";
    /// <summary>
    /// After "Earn", uses the same shrunken medal icon and slot as ID_MEDAL_REQUIRED_UNLOCK.
    /// </summary>
    public string ID_LEVEL_LOCKED_POPUP_REQUIRED = "Earn <size=-1>[ID_ICON_MEDAL]</size>[INSERT]";
    public string ID_UNLOCK_LEVEL_NOW = "or UNLOCK IT NOW!";
    #endregion

    #region LOCKED CASE STRINGS
    /// <summary>
    /// Uses the Clock02 sprite from the clock flipbook asset, the same sprite that
    /// SPECIAL_ICON_TIMER_QUARTER pairs with key 1. Store help texts embed it as [ID_ICON_TIMER].
    /// </summary>
    public string ID_ICON_TIMER = "<sprite=\"ClockIconFlipbook01\" name=\"Clock02\">";
    /// <summary>
    /// Follows the SPECIAL_ key and template layout. DEFAULT and key 0 both give Clock01, and keys
    /// 1, 2 and 3 give Clock02, Clock03 and Clock04. The [INSERT] slot follows the sprite in each
    /// template.
    /// </summary>
    public string SPECIAL_ICON_TIMER_QUARTER = "DEFAULT|<sprite=\"ClockIconFlipbook01\" name=\"Clock01\">[INSERT]|0|<sprite=\"ClockIconFlipbook01\" name=\"Clock01\">[INSERT]|1|<sprite=\"ClockIconFlipbook01\" name=\"Clock02\">[INSERT]|2|<sprite=\"ClockIconFlipbook01\" name=\"Clock03\">[INSERT]|3|<sprite=\"ClockIconFlipbook01\" name=\"Clock04\">[INSERT]";
    /// <summary>
    /// A newline puts the slot on the line below "Locked".
    /// </summary>
    public string ID_CASE_TIMER_LOCKED = "Locked\n[INSERT]";
    /// <summary>
    /// The slot is followed by "x" and then a smaller "Speed". For example, 2 in the slot reads as
    /// 2x Speed.
    /// </summary>
    public string ID_CASE_TIMER_MULTIPLIER = "[INSERT]x <size=-0.5>Speed</size>";
    public string ID_CASE_TIMER_UNLOCKING = "<size=-0.5>Unlocking</size>";
    /// <summary>
    /// A double newline leaves a blank line between the two sentences. The popup texts in this
    /// region and below use the same layout.
    /// </summary>
    public string ID_CASE_AVAILABLE_TO_UNLOCK = "A reward case is ready to unlock!\n\nStart unlocking it ASAP!";
    public string ID_CASE_AVAILABLE_TO_OPEN = "A reward case is ready to open!\n\nOpen it now!";
    public string ID_CASE_SLOTS_FULL = "Your reward case slots are full.\n\nMayhem gained on missions will not earn you more rewards cases until a reward case is opened.";
    public string ID_CASE_START_UNLOCK = "Unlock for free";
    public string ID_CASE_START_UNLOCK_AD = "Start unlock";
    public string ID_CASE_TIMER_SPEED_MAXED = "Speed maxed";
    public string ID_CASE_ANOTHER_UNLOCKING_HELP = "Another case unlock is in progress and no sponsored videos are available at this time.\n\nPlease check back later.";
    /// <summary>
    /// A nobr tag keeps "at this time." on one line. ID_NO_REWARD_ADS_AVAILABLE reuses this whole
    /// text by reference.
    /// </summary>
    public string ID_CASE_NO_AD_HELP = "No sponsored videos are available <nobr>at this time.</nobr>\n\nPlease check back later.";
    /// <summary>
    /// The whole value is one bracketed name, so this ID has no wording of its own and reads as
    /// ID_CASE_NO_AD_HELP. Editing that field changes both.
    /// </summary>
    public string ID_NO_REWARD_ADS_AVAILABLE = "[ID_CASE_NO_AD_HELP]";
    public string ID_CASE_SUPPLY = "Supply Case";
    public string ID_CASE_WEAPONS = "Weapons Case";
    /// <summary>
    /// A colour tag tints the whole message red.
    /// </summary>
    public string ID_MAYHEM_CASE_SLOTS_FULL = "<color=red>Case slots full!</color>";
    public string ID_INTERNET_OFFLINE = "Offline";
    /// <summary>
    /// Same word as ID_CASE_TIMER_UNLOCKING but without its size tag. It does not reuse
    /// ID_INTERNET_OFFLINE even though it sits next to it.
    /// </summary>
    public string ID_CASE_INTERNET_OFFLINE = "Unlocking";
    #endregion

    #region IN GAME STORE BUTTON STRINGS
    /// <summary>
    /// "TOTAL " followed by the slot. For example, 40 in the slot reads as TOTAL 40.
    /// </summary>
    public string ID_TOTAL_RENTAL_PRICE = "TOTAL [INSERT]";
    public string ID_NO_PRICE = "BUY";
    #endregion

    #region BASIC BUTTONS
    /// <summary>
    /// Game title. Several other values, such as the rate, exit and update texts, spell the title
    /// out in full instead of referencing this field, so changing it here leaves those texts as
    /// they are.
    /// </summary>
    public string ID_GAME_NAME = "Major Mayhem 2";
    public string ID_LOADING = "Loading...";
    public string ID_START_GAME = "Start Game";
    public string ID_REWARDS = "REWARDS";
    public string ID_CONTINUE = "Continue";
    public string ID_PLAY = "Play";
    public string ID_CONFIRM = "Confirm";
    public string ID_DONE = "Done";
    public string ID_SKIP = "Skip";
    public string ID_MAIN_MENU = "Main Menu";
    public string ID_ABORT_MISSION = "Abort Mission";
    public string ID_ABORT = "Abort";
    /// <summary>
    /// The slot comes last, after a blank line below the forfeit warning.
    /// </summary>
    public string ID_ABORT_MISSION_TEXT = "Are you sure?\n\nYou will forfeit rewards earned this mission...\n\n[INSERT]";
    public string ID_PAUSED = "Paused";
    public string ID_RESUME = "Resume";
    public string ID_RESTART = "Restart";
    public string ID_GAME_OVER = "Game Over";
    public string ID_BACK = "Back";
    public string ID_DOUBLE_REWARD = "DOUBLE REWARD?";
    public string ID_REWARDS_DOUBLED = "REWARDS DOUBLED!";
    /// <summary>
    /// "Revive " followed by the slot.
    /// </summary>
    public string ID_REVIVE = "Revive [INSERT]";
    public string ID_FREE_REVIVE = "Free Revive!";
    /// <summary>
    /// Same text as ID_FREE further down, held in a separate field.
    /// </summary>
    public string ID_ITEM_FREE = "FREE!";
    public string ID_BUY_ITEM_BUTTON = "BUY [INSERT]";
    public string ID_UPGRADE_ITEM_BUTTON = "UPGRADE [INSERT]";
    public string ID_ACTIVATE = "Activate";
    public string ID_ACTIVATED = "Activated!";
    public string ID_DEACTIVATE = "Deactivate";
    public string ID_BUY = "BUY";
    public string ID_BUY_NOW = "BUY NOW!";
    public string ID_FREE = "FREE!";
    public string ID_LEADERBOARD = "Leaderboard";
    public string ID_OK = "OK";
    public string ID_NO = "No";
    public string ID_YES = "Yes";
    public string ID_CLAIM = "Claim!";
    public string ID_REWARD = "Reward";
    public string ID_EQUIP = "EQUIP";
    public string ID_EQUIPPED = "EQUIPPED";
    public string ID_LOCKED = "LOCKED";
    public string ID_UNLOCK = "Unlock!";
    /// <summary>
    /// A capital X comes before the slot. ID_CASE_TIMER_MULTIPLIER instead puts a lowercase x after
    /// its slot.
    /// </summary>
    public string ID_TIMER_SPEED_MULTIPLY = "X[INSERT]";
    public string ID_CASE_OPEN_NOW = "OPEN NOW!";
    /// <summary>
    /// Two slots separated by " - ". For example, 100 and 200 read as 100 - 200.
    /// </summary>
    public string ID_CASE_COINS_COUNT = "[INSERT] - [INSERT]";
    /// <summary>
    /// The whole value is the slot, with nothing added.
    /// </summary>
    public string ID_CASE_BLUEPRINTS_COUNT = "[INSERT]";
    public string ID_UPGRADE = "Upgrade";
    public string ID_ASSEMBLE = "Assemble";
    /// <summary>
    /// The blueprint text is wrapped in nobr with a colour tag and a +1 size.
    /// ID_UNLOCK_WEAPON_BLUEPRINT and ID_ONLINE_UPDATE_MESSAGE use the same colour value.
    /// </summary>
    public string ID_FIND_WEAPON_BLUEPRINT = "Find <nobr><size=+1><color=#24D5FDFF>[INSERT] Blueprints</color></size></nobr> <nobr>inside reward cases!</nobr>";
    /// <summary>
    /// Two slots: the first is enlarged after "Reach", and the second sits inside the coloured nobr
    /// group before "Blueprints".
    /// </summary>
    public string ID_UNLOCK_WEAPON_BLUEPRINT = "Reach <size=+1>The [INSERT]</size> to find <nobr><size=+1><color=#24D5FDFF>[INSERT] Blueprints</color></size></nobr> <nobr>inside reward cases!</nobr>";
    #endregion
    #region CASE STRINGS
    public string ID_EMPTY_SLOT = "Empty Slot";
    /// <summary>
    /// Builds on the short tier name. [ID_SHORT_CASE_TRAINING] holds "Recruit", so this reads
    /// "Recruit Case" even though the ID says TRAINING.
    /// </summary>
    public string ID_CASE_TRAINING = "[ID_SHORT_CASE_TRAINING] Case";
    public string ID_CASE_STANDARD = "[ID_SHORT_CASE_STANDARD] Case";
    public string ID_CASE_HEROIC = "[ID_SHORT_CASE_HEROIC] Case";
    public string ID_CASE_EPIC = "[ID_SHORT_CASE_EPIC] Case";
    public string ID_CASE_ELITE = "[ID_SHORT_CASE_ELITE] Case";
    /// <summary>
    /// These short names feed the five full case names above, so changing one renames both the
    /// short and the full label for that tier.
    /// </summary>
    public string ID_SHORT_CASE_TRAINING = "Recruit";
    public string ID_SHORT_CASE_STANDARD = "Standard";
    public string ID_SHORT_CASE_HEROIC = "Heroic";
    public string ID_SHORT_CASE_EPIC = "Epic";
    public string ID_SHORT_CASE_ELITE = "Elite";
    /// <summary>
    /// Only "at least" and "blueprint" are wrapped in white colour tags. The fixed 1 and the slot
    /// sit outside those tags.
    /// </summary>
    public string ID_CASE_POPUP_TEIR_TEXT = "<color=white>at least </color>1 [INSERT]<color=white> blueprint</color>";
    #endregion

    #region TIER STRINGS
    /// <summary>
    /// Same words as the ID_SHORT_CASE_ fields for standard to elite, but these are separate
    /// fields, so edits to one set do not carry over to the other.
    /// </summary>
    public string ID_STANDARD = "Standard";
    public string ID_HEROIC = "Heroic";
    public string ID_EPIC = "Epic";
    public string ID_ELITE = "Elite";
    #endregion
    #region HIGHLIGHTED ITEM STRINGS
    /// <summary>
    /// "Buy " followed by the slot.
    /// </summary>
    public string ID_DAILY_BLUEPRINTS_BUY = "Buy [INSERT]";
    /// <summary>
    /// A lowercase x comes before the count slot.
    /// </summary>
    public string ID_DAILY_BLUEPRINTS_COUNTER = "x[INSERT]";
    #endregion
    #region CUSTOMISE SCREEN STRINGS
    /// <summary>
    /// Menu titles are fixed uppercase text with no slots.
    /// </summary>
    public string ID_MENU_TITLE_COSTUME = "OUTFITS";
    public string ID_MENU_TITLE_GUN_CUSTOMISE = "WEAPONS";
    public string ID_MENU_TITLE_ARMOUR = "ARMOURY";
    public string ID_MENU_TITLE_SETTINGS = "SETTINGS";
    #endregion
    #region IN GAME SCREEN STRINGS
    public string ID_HUD_SCORE = "MAYHEM";
    public string ID_HUD_COMBO = "COMBO";
    public string ID_HUD_DAMAGE = "DAMAGE";
    /// <summary>
    /// A single lowercase x with no slot.
    /// </summary>
    public string ID_HUD_MULTIPLIER_SYMBOL = "x";
    public string ID_HUD_COINS = "COINS";
    public string ID_MAYHEM_METER = "Mayhem Meter";
    public string ID_MAYHEM_COINS = "Mayhem Coins";
    public string ID_ACTION_JUMP = "Jump";
    /// <summary>
    /// Action callouts here are plain text without size tags, unlike the stacked CALLOUT MESSAGES
    /// further down.
    /// </summary>
    public string ID_ACTION_CALLOUT_ACTION = "Action!";
    public string ID_ACTION_CALLOUT_RESCUE = "Rescue!";
    public string ID_ACTION_CALLOUT_RELOAD = "Reload!";
    public string ID_ACTION_CALLOUT_SNEAK = "Sneak...";
    public string ID_ACTION_CALLOUT_TIMEBOMB = "Time Bomb!";
    public string ID_ACTION_CALLOUT_RUNNGUN = "Run'N'Gun!";
    public string ID_ACTION_CALLOUT_TAKECOVER = "Take Cover!";
    public string ID_ACTION_CALLOUT_GUNSHIP = "Super Gunship!";
    public string ID_ACTION_CALLOUT_DESTROY = "Destroy!";
    public string ID_ACTION_CALLOUT_ZEROG = "Zero-G!";
    #endregion
    #region SETTINGS NAMES
    public string ID_PUSH_NOTIFICATIONS = "Push Notifications";
    public string ID_MUSIC_VOLUME_HEADING = "Music";
    public string ID_SOUND_FX_VOLUME_HEADING = "SFX";
    public string ID_ACCOUNT_HEADING = "Account";
    public string ID_FACEBOOK_HEADING = "Facebook";
    /// <summary>
    /// Off and On labels form a pair.
    /// </summary>
    public string ID_OPTION_OFF = "Off";
    public string ID_OPTION_ON = "On";
    /// <summary>
    /// A single paragraph with no line breaks.
    /// </summary>
    public string ID_LOW_FRAMERATE_DETECTED = "We have detected your device may be running slowly. You can adjust the graphics quality in settings to improve your experience.";
    public string ID_SETTINGS = "Settings";
    public string ID_ACCOUNT_SETTINGS = "Account Settings";
    public string ID_IN_GAME_SETTINGS = "In Game Settings";
    public string ID_PHONE_SETTINGS = "Device Settings";
    public string ID_GRAPHICS = "Graphics";
    public string ID_BATTERY_SAVER = "Battery Saver";
    /// <summary>
    /// Three quality names with numbered suffixes 0 to 2.
    /// </summary>
    public string ID_QUALITY_LEVEL_0 = "Low";
    public string ID_QUALITY_LEVEL_1 = "Medium";
    public string ID_QUALITY_LEVEL_2 = "High";
    #endregion

    #region FREE GIFT STRINGS
    /// <summary>
    /// The whole text is shrunk by -2, and the slot sits on the line below "Next Gift".
    /// </summary>
    public string ID_FREE_GIFT_TIMER = "<size=-2>Next Gift\n[INSERT]</size>";
    /// <summary>
    /// A newline splits "Free" and "Gift!" onto two lines.
    /// </summary>
    public string ID_FREE_GIFT = "Free\nGift!";
    public string ID_OPEN = "Open";
    public string ID_READY = "Ready!";
    public string ID_FREE_GIFT_AD_WATCH_EARNED = "Congratulations!\n\nYou have earned a Super Supply Crate!";
    public string ID_FREE_GIFT_AD_WATCH_CANCELED = "Finish a sponsored video to earn your free gift!";
    public string ID_FREE_GIFT_PUSH_REMINDER_NOTIFICATION = "Your free gift is ready!";
    /// <summary>
    /// The slot sits mid-sentence, before the blank line and the reminder question.
    /// </summary>
    public string ID_FREE_GIFT_PUSH_REMINDER_REQUEST = "Next free gift in [INSERT].\n\nWould you like a reminder?";
    public string ID_PUSH_SETTINGS_IPHONE = "Oops!\n\nCannot enable notifications from here.\n\nPlease turn them on in your device's settings.";
    #endregion
    #region UNLOCK TIMER AND REWARD NOTIFICATION STRINGS
    /// <summary>
    /// The slot is enlarged by +1 inside the sentence.
    /// </summary>
    public string ID_CASE_PUSH_REMINDER_REQUEST = "Your rewards can be opened in <size=+1>[INSERT]</size>. Would you like a reminder?";
    public string ID_CASE_PUSH_REMINDER_NOTIFICATION = "Your rewards are ready! Get back into the action!";
	/// <summary>
	/// One of five reminder texts that share a prefix and are numbered 1 to 5.
	/// </summary>
	public string ID_PUSH_REMINDER_NOTIFICATION_1 = "Let's stop the evil villains, Major!";
    public string ID_PUSH_REMINDER_NOTIFICATION_2 = "Our vacation is in your hands!";
    public string ID_PUSH_REMINDER_NOTIFICATION_3 = "Let's get back into the action, Major!";
    public string ID_PUSH_REMINDER_NOTIFICATION_4 = "It's justice time!";
    public string ID_PUSH_REMINDER_NOTIFICATION_5 = "The world can't save it self, Major!";
    #endregion
    #region PLAYFAB SIGN IN STRINGS
    /// <summary>
    /// Two paragraphs separated by a blank line.
    /// </summary>
    public string ID_POST_PURCHASE_ACCOUNT_SIGN_IN_PROMT = "Thank you for your purchase!\n\nSign in using Facebook to keep your purchases and progress safely in the cloud!";
    public string ID_CHANGE_ACCOUNT = "Change Account";
    public string ID_SIGN_IN = "Sign In";
    public string ID_DISCONNECT = "Disconnect";
    public string ID_ANONYMOUS = "Anonymous";
    public string ID_FACEBOOK = "Facebook";
    public string ID_NO_INTERNET_CONNECTION = "No internet connection";
    public string ID_PLAYFAB_FACEBOOK_NOT_SIGNED_IN = "Anonymous User";
    public string ID_PLAYFAB_PLEASE_WAIT = "Please wait...";
    public string ID_PLAYFAB_TRY_AGAIN_LATER = "Sorry! Try again later.";
    public string ID_PLAYFAB_PLEASE_WAIT_LOGGING_IN_FACEBOOK = "Please wait...\n\nLogging into Facebook.";
    public string ID_FACEBOOK_LOGIN_FAILED = "Failed to login to Facebook.\n\nPlease try again.";
    public string ID_FACEBOOK_LOGIN_CANCELED = "Login to canceled.";
    public string ID_PLAYFAB_PLEASE_WAIT_LINKING_ACCOUNT = "Please wait...\n\nConnecting your Facebook account to Major Mayhem.";
    public string ID_PLAYFAB_LINK_FACEBOOK = "Success!\n\nAccess your save game across multiple devices by logging into Facebook!";
    public string ID_PLAYFAB_LINK_FACEBOOK_FAILED = "Oops. Something went wrong connecting your account.\n\nPlease try again.";
    public string ID_PLAYFAB_UNLINK_FACEBOOK = "If you disconnect Facebook you will not be able to retrieve your saved game if you uninstall the app or play on new devices.\n\nAre you sure you want to disconnect?";
    public string ID_PLAYFAB_UNLINK_FACEBOOK_SUCCESS = "Success!\n\nWe have disconnected your Facebook account from Major Mayhem.\n\nYou can connect again at anytime.";
    public string ID_PLAYFAB_UNLINK_FACEBOOK_FAILED = "Oops! Something went wrong disconnecting your account.\n\nPlease try again.";
    public string ID_PLAYFAB_CHANGE_USER = "Would you like to connect to another Facebook account or create a new anonymous user?";
    /// <summary>
    /// The slot and "'s account" sit inside one nobr group, so the name and its possessive stay on
    /// one line.
    /// </summary>
    public string ID_PLAYFAB_CHANGE_USER_SUCCESS = "Success!\n\nYou log back into <nobr>[INSERT]'s account</nobr> at anytime.";
    public string ID_PLAYFAB_CHANGE_USER_FAILED_DEVICE_DISCONNECT = "Oops! Failed to disconnect this device from Facebook account.";
    public string ID_PLAYFAB_SWITCH_TO_FACEBOOK_ACCOUNT = "There is already a Major Mayhem account connected to your Facebook account.\n\nDo you want to combine your save games?";
    /// <summary>
    /// Uppercase pair with ID_CANCEL just below it.
    /// </summary>
    public string ID_MERGE_FROM_CLOUD = "COMBINE";
    public string ID_CANCEL = "CANCEL";
    public string ID_PURCHASES_RESTORED = "Account restored!";
    public string ID_NO_PURCHASES_TO_RESTORE = "We cannot find an account associated with your device. Try logging in with Facebook.";
    public string ID_RESTORE_PURCHASES = "Restore Account";
    public string ID_ALREADY_LOGGED_IN = "You are already logged in.";
    #endregion
    #region CONTINUE STRINGS
    /// <summary>
    /// Continue screen labels are fixed uppercase text.
    /// </summary>
    public string ID_CONTINUE_TITLE = "CONTINUE?";
    public string ID_WATCH_AD = "WATCH AD";
    public string ID_NO_THANKS = "NO THANKS";
    #endregion
    #region MISION COMPLETE STRINGS
    public string ID_MISSION_COMPLETE = "Mission Complete";
    public string ID_HIGHSCORE_MISSION = "Mission Best";
    /// <summary>
    /// One of three medal score labels with suffixes 00, 01 and 02.
    /// </summary>
    public string ID_TARGETSCORE_MISSION_00 = "Bronze Medal Score";
    public string ID_TARGETSCORE_MISSION_01 = "Silver Medal Score";
    public string ID_TARGETSCORE_MISSION_02 = "Gold Medal Score";
    public string ID_NEXT_TARGETSCORE_MISSION = "Next Medal";
    #endregion
    #region RAID STRINGS
    /// <summary>
    /// Sprite tag for the medal icon. Values in the MEDAL, LOCKED LEVEL, RAID and HELP regions
    /// reference it by name, including some declared above it.
    /// </summary>
    public string ID_ICON_MEDAL = "<sprite=\"Medal01\" name=\"Medal01\">";
    /// <summary>
    /// The icon is followed by two slots separated by a slash. For example, 3 and 9 read as the
    /// medal icon followed by 3/9.
    /// </summary>
    public string ID_MEDAL_COUNTER = "[ID_ICON_MEDAL][INSERT]/[INSERT]";
    public string ID_RAID_DISABLED_INFO = "Earn a [ID_ICON_MEDAL]medal to raid!";
    /// <summary>
    /// The slot goes on the line below "Raid Rewards:".
    /// </summary>
    public string ID_RAID_REWARDS = "Raid Rewards:\n[INSERT]";
    public string ID_RAID_TIMER = "Raid Available in\n[INSERT]";
    #endregion
    #region MISSION EXTRAS STRINGS
    /// <summary>
    /// Three medal help texts share the ending "to earn this medal." and have one slot after their
    /// verb.
    /// </summary>
    public string ID_MISSION_MEDAL_TARGETSCORE_HELP = "Achieve [INSERT] to earn this medal.";
    public string ID_MISSION_MEDAL_BONUSHENCHMEN_HELP = "Defeat [INSERT] to earn this medal.";
    public string ID_MISSION_MEDAL_HOSTAGES_HELP = "Rescue [INSERT] to earn this medal.";
    #endregion
    #region RATE SCREEN STRINGS
    public string ID_RATE_GAME_TITLE = "Rate Us!";
    /// <summary>
    /// Two paragraphs, with the game title spelled out twice rather than referenced.
    /// </summary>
    public string ID_RATE_GAME_BODY = "Thank you for playing Major Mayhem 2!\n\nHelp us out by rating Major Mayhem 2 on the store.";
    public string ID_NEVER = "Never";
    public string ID_LATER = "Later";
    public string ID_RATE = "Rate";
    #endregion

    #region IN APP PURCHASE STRINGS
    /// <summary>
    /// The ID says UNLOCK_NOW, but the value is "Buy Now!", the same words as ID_BUY_NOW in mixed
    /// case.
    /// </summary>
    public string ID_UNLOCK_NOW = "Buy Now!";
    /// <summary>
    /// The INFO values put a white "to ..." lead-in before their text. This one has no slot.
    /// </summary>
    public string ID_PURCHASE_REVIVE_INFO = "<color=white>to</color> continue";
    public string ID_PURCHASE_PLAY_INFO = "<color=white>to</color> play [INSERT]";
    public string ID_PURCHASE_RAID_INFO = "<color=white>to</color> raid [INSERT]";
    public string ID_PURCHASE_CURRENCY_INFO = "<color=white>to purchase</color> [INSERT]";
    public string ID_PURCHASE_ITEM_INFO = "<color=white>to unlock the</color> [INSERT]";
    public string ID_UPGRADE_ITEM_INFO = "<color=white>to upgrade the</color> [INSERT]";
    public string ID_ASSEMBLE_ITEM_INFO = "<color=white>to assemble the</color> [INSERT]";
    /// <summary>
    /// Three slots inside one nobr group. The first slot is enlarged by +1, and the next two follow
    /// it, separated by spaces.
    /// </summary>
    public string ID_PURCHASE_ITEM_BLUEPRINTS_INFO = "<color=white>to purchase</color> <nobr><size=+1>[INSERT]</size> [INSERT] [INSERT]</nobr>";
    public string ID_PURCHASE_CASE_SPEED_OPEN_INFO = "<color=white>to unlock the</color> [INSERT]";
    /// <summary>
    /// Same opening words as ID_NOT_ENOUGH_CURRENCY_TITLE, which adds an exclamation mark.
    /// </summary>
    public string ID_PURCHASE_ERROR_NOT_ENOUGH_CURRENCY = "Not enough [INSERT]";
    public string ID_NOT_ENOUGH_CURRENCY_TITLE = "Not enough [INSERT]!";
    /// <summary>
    /// Two slots. The second is kept on one line with its "!" by nobr.
    /// </summary>
    public string ID_NOT_ENOUGH_CURRENCY_INFO = "<color=white>You need</color> [INSERT] <nobr>[INSERT]!</nobr>";
    public string ID_GET_CURRENCY_TITLE = "Get More [INSERT]!";
    public string ID_PROCESSING_PURCHASE = "Processing purchase. Please wait...";
    /// <summary>
    /// Two slots: one after a white "Buy" and one after a white "for".
    /// </summary>
    public string ID_NOT_ENOUGH_CURRENCY_BODY = "<color=white>Buy</color> [INSERT] <color=white>for</color> [INSERT]";
    public string ID_NOT_ENOUGH_CURRENCY_AD_OPTION = "获得 [INSERT]";

    // IAP PURCHASE ERROR MESSAGES
    public string ID_PURCHASE_ERROR_NO_INTERNET_CONNECTION = "No internet connection.\n\nPlease check your internet settings and try again.";
    /// <summary>
    /// Names Google Play. The next field names iTunes in the same two-paragraph layout.
    /// </summary>
    public string ID_PURCHASE_ERROR_NOT_INITIALISED_GOOGLE = "Sorry! Cannot connect to Google Play.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_NOT_INITIALISED_APPLE = "Sorry! Cannot connect to iTunes.\n\nPlease try again later.";
    public string ID_PURCHASING_IS_INITIALISING = "Please wait...";
    public string ID_PURCHASE_ERROR_GENERIC = "Sorry! We failed to process your purchase.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_PURCHASING_UNAVAILABLE = "Sorry! Purchasing is unavailable at this time.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_PRODUCT_UNAVAILABLE = "Sorry! This item is unavailable for purchase at this time.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_EXISTING_PURCHASE_PENDING = "Sorry! There is already another purchase in progress.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_PAYMENT_DECLINED = "Sorry! Payment declined.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_USER_CANCELLED = "Purchase cancelled.";
    public string ID_PURCHASE_ERROR_SIGNATURE_INVALID = "Sorry! Your purchase fail to process.\n\nPlease try again later.";
    public string ID_PURCHASE_ERROR_DUPLICATE_TRANSACTION = "[ID_PURCHASE_ERROR_DUPLICATE_TRANSACTION]";
    /// <summary>
    /// The whole value references ID_PURCHASE_ERROR_GENERIC, so this ID shows the generic failure
    /// text.
    /// </summary>
    public string ID_PURCHASE_ERROR_UNKNOWN = "[ID_PURCHASE_ERROR_GENERIC]";
    #endregion

    #region BLUEPRINT STRINGS
    /// <summary>
    /// Singular "Blueprint" even though the ID ends in a plural.
    /// </summary>
    public string ID_BLUEPRINTS = "Blueprint";
    /// <summary>
    /// Two slots. The first is full size, and the slash and second slot are in subscript. For
    /// example, 4 and 10 read as 4 with a subscript /10, then Blueprints.
    /// </summary>
    public string ID_ITEM_BAR_BLUEPRINTS = "[INSERT]<sub>/[INSERT]</sub> Blueprints";
    /// <summary>
    /// Same as ID_ITEM_BAR_BLUEPRINTS without the trailing word.
    /// </summary>
    public string ID_ITEM_BAR_BLUEPRINTS_SHORT = "[INSERT]<sub>/[INSERT]</sub>";
    public string ID_ITEM_BAR_MAX_UPGRADE = "Max!";
    #endregion

    #region IN GAME BUTTONS AND STATES
    /// <summary>
    /// An uppercase verb followed by the slot. ID_RAID_LEVEL_BUTTON uses the same pattern.
    /// </summary>
    public string ID_PLAY_LEVEL_BUTTON = "PLAY [INSERT]";
    public string ID_RAID_LEVEL_BUTTON = "RAID [INSERT]";
    #endregion

    #region CALLOUT MESSAGES
    /// <summary>
    /// Callouts split across two IDs give each word its own fixed size. COMBOLOST1 and COMBOLOST2
    /// hold "COMBO" at size 5 and "LOST" at size 6.7.
    /// </summary>
    public string ID_CALLOUT_COMBOLOST1 = "<size=5>COMBO</size>";
    public string ID_CALLOUT_COMBOLOST2 = "<size=6.7>LOST</size>";
    public string ID_CALLOUT_ARMOUR = "<size=5>ARMOUR</size>";
    /// <summary>
    /// Another two-ID callout: "CRITICAL" at size 5.2 and "HIT" at size 7.
    /// </summary>
    public string ID_CALLOUT_CRITICALHIT1 = "<size=5.2>CRITICAL</size>";
    public string ID_CALLOUT_CRITICALHIT2 = "<size=7>HIT</size>";
    public string ID_CALLOUT_BONUS = "<size=6>BONUS</size>";
    public string ID_CALLOUT_BONUSTANKKILL = "<size=3.2>CAN OPENER</size>";
    public string ID_CALLOUT_BONUSHELIKILL = "<size=3.2>HAWK DOWN</size>";
    public string ID_CALLOUT_RESCUED = "<size=4.5>MY HERO!</size>";
    /// <summary>
    /// The boss bonus callouts carry no size tags.
    /// </summary>
    public string ID_CALLOUT_BONUS_BOSS01 = "DISARMED!";
    public string ID_CALLOUT_BONUS_BOSS02 = "TOP POPPED!";
    public string ID_CALLOUT_BONUS_BOSS03 = "TRUMPPED!";
    public string ID_CALLOUT_BONUS_JETPACK = "JETPACK!";
    /// <summary>
    /// The plus sign and slot sit inside nobr, so the sign stays joined to the number.
    /// </summary>
    public string ID_CALLOUT_BONUSPLUS = "<nobr>+[INSERT]</nobr>";
    /// <summary>
    /// The plus sign and slot are set at a fixed size of 8.
    /// </summary>
    public string ID_CALLOUT_MULTI = "<size=8>+[INSERT]</size>";
    /// <summary>
    /// Nested size tags: the outer tag sets size 5 for the whole callout, and the inner tag adds
    /// +2.1 to "SHOT" on the next line. The inner tag closes before the outer one.
    /// </summary>
    public string ID_CALLOUT_POWERSHOT1 = "<size=5>POWER\n<size=+2.1>SHOT</size></size>";
    public string ID_CALLOUT_POWERSHOT2 = "<size=5>SUPER\nPOWER\n<size=+2.1>SHOT</size></size>";
    public string ID_CALLOUT_POWERSHOT3 = "<size=5>ULTRA\nPOWER\n<size=+2.1>SHOT</size></size>";
    /// <summary>
    /// A two-line callout at outer size 5. The first word is shrunk by -1.1 and "KILL" is enlarged
    /// by +2.1, the same offsets that MULTIKILL2 uses.
    /// </summary>
    public string ID_CALLOUT_BARRELKILL = "<size=5><size=-1.1>BARREL</size>\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_BIKEBOMB = "<size=5><size=+0.3>BIKE</size>\nBOMB</size>";
    public string ID_CALLOUT_CLOSESHAVE = "<size=5><size=-0.3>CLOSE</size>\nSHAVE</size>";
    /// <summary>
    /// The multikill set changes only the first word's offset (-1.1, -0.6 and +0.6) and keeps
    /// "KILL" at +2.1.
    /// </summary>
    public string ID_CALLOUT_MULTIKILL2 = "<size=5><size=-1.1>DOUBLE</size>\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_MULTIKILL3 = "<size=5><size=-0.6>TRIPLE</size>\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_MULTIKILL4 = "<size=5><size=+0.6>MEGA</size>\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_CHICKENCOMBO = "<size=5><size=-0.5>CHICKEN</size>\n<size=+1.0>COMBO</size></size>";
    public string ID_CALLOUT_FLAMECHICKEN = "<size=5><size=+0.8>ROAST</size>\n<size=-0.4>CHICKEN</size></size>";
    /// <summary>
    /// The 2 and 3 piece callouts share a layout. CHICKENMULTI4 leaves its first line unadjusted
    /// and enlarges the second by +0.8.
    /// </summary>
    public string ID_CALLOUT_CHICKENMULTI2 = "<size=5><size=-0.5>2 PIECE</size>\n<size=+2.1>PACK</size></size>";
    public string ID_CALLOUT_CHICKENMULTI3 = "<size=5><size=-0.5>3 PIECE</size>\n<size=+2.1>PACK</size></size>";
    public string ID_CALLOUT_CHICKENMULTI4 = "<size=5>CHICKEN\n<size=+0.8>BUCKET</size></size>";
    public string ID_CALLOUT_CHAINLIGHTNING = "<size=5><size=+1.5>CHAIN</size>\n<size=-1.2>LIGHTNING</size></size>";
    public string ID_CALLOUT_CHAINREACTION = "<size=5><size=+1.1>CHAIN</size>\n<size=-1.2>REACTION</size></size>";
    public string ID_CALLOUT_HEADSHOTSTREAK = "<size=5><size=-0.4>HEADSHOT</size>\n<size=+1.2>STREAK</size></size>";
    public string ID_CALLOUT_OVERKILL = "<size=5>OVERKILL</size>";
    public string ID_CALLOUT_JUGGLE = "<size=5>JUGGLE</size>";
    public string ID_CALLOUT_PINNED = "<size=5>PINNED</size>";
    public string ID_CALLOUT_RICOCHET = "<size=5>RICOCHET</size>";
    public string ID_CALLOUT_LONG_RANGE = "<size=6>LONG</size>\\n<size=5>RANGE</size>";
    /// <summary>
    /// Stacked callout whose inner +0.9 tag closes before the outer size 5 tag, as in the other
    /// two-line callouts.
    /// </summary>
    public string ID_CALLOUT_QUICKDRAW = "<size=5>QUICK\n<size=+0.9>DRAW</size></size>";
    public string ID_CALLOUT_RAPIDKILL = "<size=5>RAPID\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_CHAINKILL = "<size=5>CHAIN\n<size=+2.1>KILL</size></size>";
    public string ID_CALLOUT_HATHIT = "<size=5>HAT\n<size=+2.0>HIT</size></size>";
    public string ID_CALLOUT_DEFLECT = "<size=5>DEFLECT</size>";
    /// <summary>
    /// "DANGER" on the second line is enlarged by +1.0.
    /// </summary>
    public string ID_CALLOUT_DEFLECTDANGER = "<size=5>DEFLECT\n<size=+1.0>DANGER</size></size>";
    public string ID_CALLOUT_INTERCEPT = "<size=5>INTERCEPT</size>";
    /// <summary>
    /// A single word at size 6.
    /// </summary>
    public string ID_CALLOUT_EXPOSED = "<size=6>EXPOSED</size>";
    #endregion
    #region PLAY BUTTON, LEVEL INFO AND LEADERBOARD
    /// <summary>
    /// The level info headings end with a colon and have no slot.
    /// </summary>
    public string ID_LEVEL_INFO_OBJECTIVE_HEADING = "Mayhem Objective:";
    public string ID_LEVEL_INFO_LEADERBOARD_HEADING = "Leaderboards:";
    public string ID_LEVEL_INFO_LOCKED_HEADING = "Mission Locked!";
    public string ID_LEVEL_INFO_LOCKED_DESCRIPTION = "Complete previous mission to unlock!";
    /// <summary>
    /// "Highscore: " followed by the slot.
    /// </summary>
    public string ID_LEVEL_INFO_LEADERBOARD_BODY = "Highscore: [INSERT]";
    public string ID_BONUS_OBJECTIVE_HEADING = "Bonus Objective"; // Internal terminology.
    #endregion
    #region WEAPON NAMES
    public string ID_DESCRIPTION = "DESCRIPTION";
    /// <summary>
    /// Item names and descriptions pair up by shared suffix, ID_ITEM_NAME_X with
    /// ID_ITEM_DESCRIPTION_X. The suffix need not match the shown name: the USP suffix shows
    /// "Pistol".
    /// </summary>
    public string ID_ITEM_NAME_USP = "Pistol";
    public string ID_ITEM_DESCRIPTION_USP = "Small and light weight but also very capable. Able to fire rapidly with rapid trigger pulling.";
    public string ID_ITEM_NAME_DOUBLE_DREAD = "Double Dread";
    public string ID_ITEM_DESCRIPTION_DOUBLE_DREAD = "Double the gun double the fun and double the justice!";
    public string ID_ITEM_NAME_LUGER = "Luger";
    public string ID_ITEM_DESCRIPTION_LUGER = "A classic weapon juiced up with an extended magazine.";
    public string ID_ITEM_NAME_PISTOL_PIRATE = "Pirate Pistol";
    public string ID_ITEM_DESCRIPTION_PISTOL_PIRATE = "There is nothing like blasting scallywags to smithereens.";
    public string ID_ITEM_NAME_SHOTGUN = "Shotgun";
    public string ID_ITEM_DESCRIPTION_SHOTGUN = "Close range weapon that shoots multiple pallets, capable of dispatching multiple enemies at once.";
    public string ID_ITEM_NAME_SNIPER_RIFLE = "Sniper Rifle";
    public string ID_ITEM_DESCRIPTION_SNIPER_RIFLE = "Accurate and powerful, bolt action rifles can be used for more than hunting rabbits!";
    /// <summary>
    /// The MP5 suffix shows "Mini Pow 5". ID_ITEM_DESCRIPTION_MP5_ELITE embeds this name by
    /// reference.
    /// </summary>
    public string ID_ITEM_NAME_MP5 = "Mini Pow 5";
    public string ID_ITEM_DESCRIPTION_MP5 = "This small SMG fires bullets at an incredible rate, pummelling your foes!";
    public string ID_ITEM_NAME_MP5_ELITE = "Dual Mini Pow 5's";
    /// <summary>
    /// [ID_ITEM_NAME_MP5] appears twice, so both places read "Mini Pow 5" and follow any edit to
    /// that field.
    /// </summary>
    public string ID_ITEM_DESCRIPTION_MP5_ELITE = "What shoots bullets faster than a [ID_ITEM_NAME_MP5]? Two [ID_ITEM_NAME_MP5]'s!";
    public string ID_ITEM_NAME_THROWING_KNIFE = "Throwing Knives";
    public string ID_ITEM_DESCRIPTION_THROWING_KNIFE = "Playing with knives is dangerous, as we will now demonstrate to our enemies!";
    /// <summary>
    /// The P90 suffix shows "Pow 90".
    /// </summary>
    public string ID_ITEM_NAME_P90 = "Pow 90";
    public string ID_ITEM_DESCRIPTION_P90 = "Compact but full of bullets. Perfect for dispatching aliens and other foes in small tight spaces.";
    public string ID_ITEM_NAME_BOW_BASIC = "Bow & Arrow";
    public string ID_ITEM_DESCRIPTION_BOW_BASIC = "Bows have been around a lot longer than guns which makes them the historical weapon of choice for action heroes.";
    public string ID_ITEM_NAME_BOW_COMPOUND = "Compound Bow";
    public string ID_ITEM_DESCRIPTION_BOW_COMPOUND = "The latest and greatest evolution of a Bow packs power and speed!";
    public string ID_ITEM_NAME_ZAP = "ZAP";
    public string ID_ITEM_DESCRIPTION_ZAP = "Alien in origin this little weapon is super charged.";
    public string ID_ITEM_NAME_BAZOOKA = "Bazooka";
    public string ID_ITEM_DESCRIPTION_BAZOOKA = "If you like explosions then the bazooka is for you!";
    public string ID_ITEM_NAME_BLASTER = "Blaster";
    public string ID_ITEM_DESCRIPTION_BLASTER = "Every space cowboy needs a trusty blaster!";
    public string ID_ITEM_NAME_M4 = "M4 Carbine";
    public string ID_ITEM_DESCRIPTION_M4 = "An all-round weapon good for dispatching enemies near and far.";
    public string ID_ITEM_NAME_M4_ELITE = "M4 Elite";
    public string ID_ITEM_DESCRIPTION_M4_ELITE = "More powerful than a standard M4 the elite also packed with a grenade launcher attachment!";
    public string ID_ITEM_NAME_FLAMETHROWER = "Flamethrower";
    public string ID_ITEM_DESCRIPTION_FLAMETHROWER = "Enemies in jungles everywhere will start running when they see you armed with this!";
    public string ID_ITEM_NAME_MAGNUM = "Magnum";
    public string ID_ITEM_DESCRIPTION_MAGNUM = "A favourite for those in the wild west, you will have your foes dancing! YEEEHA!";
    public string ID_ITEM_NAME_LIGHT_MACHINE_GUN = "Light Machine Gun";
    public string ID_ITEM_DESCRIPTION_LIGHT_MACHINE_GUN = "Powerful weapon holding a massive load of bullets can take down even the toughest foes.";
    public string ID_ITEM_NAME_SHOTGUN_AUTOMATIC = "Auto Shotgun";
    public string ID_ITEM_DESCRIPTION_SHOTGUN_AUTOMATIC = "S.W.A.T. teams make this a staple for a reason, bad guys of all shapes and sizes do not stand a chance.";
    public string ID_ITEM_NAME_GRENADE_LAUNCHER = "Grenade Launcher";
    public string ID_ITEM_DESCRIPTION_GRENADE_LAUNCHER = "Not even a robot made from liquid metal could stand up to this bad boy!";
    public string ID_ITEM_NAME_LIGHTNING_RIFLE = "Lightning Rifle";
    public string ID_ITEM_DESCRIPTION_LIGHTNING_RIFLE = "If Elon was an action hero this would be his weapon of choice. Powerful in more ways than one.";
    /// <summary>
    /// The BAZOOKA_QUAD suffix shows "Quadzooka".
    /// </summary>
    public string ID_ITEM_NAME_BAZOOKA_QUAD = "Quadzooka";
    public string ID_ITEM_DESCRIPTION_BAZOOKA_QUAD = "If one Bazooka wasn't enough for you the Quadzooka is exactly how it sounds. Explosions!";
    public string ID_ITEM_NAME_MINIGUN = "Minigun";
    public string ID_ITEM_DESCRIPTION_MINIGUN = "You have to be strong to wield this heavy weapon, it is usually found mounted on vehicles!";
    public string ID_ITEM_NAME_SNIPER_AUTOMATIC = "Auto Sniper";
    public string ID_ITEM_DESCRIPTION_SNIPER_AUTOMATIC = "When you need to fully and automatically dispatch enemies from afar, look no further.";
    public string ID_ITEM_NAME_STAFF_WEAPON = "Staff Weapon";
    public string ID_ITEM_DESCRIPTION_STAFF_WEAPON = "This alien weapon has proven that a staff is useful for more than just a wizard, especially when they launch explosions!";
    public string ID_ITEM_NAME_PLASMA_RIFLE = "Plasma Rifle";
    public string ID_ITEM_DESCRIPTION_PLASMA_RIFLE = "The peak of human technology, this plasma rifle could cook an egg in no time!";
    public string ID_ITEM_NAME_CHICKEN_CANNON = "Chicken Cannon";
    public string ID_ITEM_DESCRIPTION_CHICKEN_CANNON = "Everyone knows that the best part is the skin.";
    public string ID_ITEM_NAME_GRENADE_LAUNCHER_AUTOMATIC = "Auto Launcher";
    public string ID_ITEM_DESCRIPTION_GRENADE_LAUNCHER_AUTOMATIC = "How do you make a grenade launcher better? Add 5 more!";
    public string ID_ITEM_NAME_DEAGLE = "Deagle";
    public string ID_ITEM_DESCRIPTION_DEAGLE = "Nothing says freedom more than a weapon with an eagle in the name!";
    #endregion
    #region WEAPON STATS
    /// <summary>
    /// "Lv" followed by the slot enlarged by +1. For example, 7 reads as Lv with a larger 7.
    /// </summary>
    public string ID_WEAPON_LEVEL_SHORT = "Lv<size=+1>[INSERT]</size>";
    public string ID_WEAPON_LEVEL = "Level";
    /// <summary>
    /// The upgrade arrow sprite is followed by a plus sign and the slot. For example, 12 reads as
    /// the arrow then +12.
    /// </summary>
    public string ID_WEAPON_STAT_UPGRADE_VALUE = "<sprite=\"UpgradeArrow\" name=\"UpgradeArrow\">+[INSERT]";
    /// <summary>
    /// "/SEC" is shown as a subscript after "Damage".
    /// </summary>
    public string ID_WEAPON_STAT_NAME_DAMAGE_PER_SECOND = "Damage<sub>/SEC</sub>";
    /// <summary>
    /// The compact form shrinks "DPS", then puts a space and the slot in white.
    /// </summary>
    public string ID_WEAPON_STAT_NAME_DAMAGE_PER_SECOND_COMPACT = "<size=-0.5>DPS</size><color=white> [INSERT]</color>";
    public string ID_WEAPON_STAT_NAME_SPLASH_DAMAGE_PER_SECOND = "Area Damage<sub>/SEC</sub>";
    public string ID_WEAPON_STAT_NAME_SPLASH_RADIUS = "Area";
    public string ID_WEAPON_STAT_NAME_BULLETS_PER_SECOND = "Fire Rate";
    public string ID_WEAPON_STAT_NAME_BULLET_VELOCITY = "Bullet Speed";
    public string ID_WEAPON_STAT_NAME_AMMO_CAPACITY = "Ammo";
    public string ID_WEAPON_STAT_NAME_BURST = "Burst";
    public string ID_WEAPON_STAT_NAME_SCOPE = "Scope";
    public string ID_WEAPON_STAT_NAME_HOMING = "Homing";
    public string ID_WEAPON_STAT_NAME_POWER_WEAPON = "Power Weapon";
    public string ID_WEAPON_STAT_NAME_GRENADE_LAUNCHER = "Grenade Launcher";
    /// <summary>
    /// Two separate IDs hold the +1 and +2 head damage labels as fixed text with no slot.
    /// </summary>
    public string ID_WEAPON_STAT_NAME_HEADSHOT_BOUNS = "Head Damage +1";
    public string ID_WEAPON_STAT_NAME_HEADSHOT_BOUNS2 = "Head Damage +2";
    public string ID_WEAPON_STAT_NAME_CHARGE_TIME = "Charge Time";
    public string ID_WEAPON_STAT_NAME_DRAW_TIME = "Draw Time";
    /// <summary>
    /// The slot comes before " required!".
    /// </summary>
    public string ID_WEAPON_UPGRADE_HELP = "[INSERT] required!";
    public string ID_INFINITE = "Infinite";
    /// <summary>
    /// "Requires Level " followed by the slot.
    /// </summary>
    public string ID_WEAPON_STAT_LOCKED = "Requires Level [INSERT]";
    public string ID_EMPTY_CASE_HELP_TIP = "Earn reward cases by creating Mayhem on missions!";
    #endregion

    #region UK RETAIL DESCRIPTIONS
    /// <summary>
    /// Armour names pair with their descriptions by suffix, the same way as the weapon names.
    /// </summary>
    public string ID_ITEM_NAME_JUNGLE_HELMET = "Jungle Helmet";
    public string ID_ITEM_DESCRIPTION_JUNGLE_HELMET = "Standard issue Jungle Camouflage Helmet.";
    public string ID_ITEM_NAME_JUNGLE_KEVLAR = "Jungle Kevlar";
    public string ID_ITEM_DESCRIPTION_JUNGLE_KEVLAR = "Standard issue Jungle Camouflage Kevlar vest and matching pants.";
    public string ID_ITEM_NAME_DESERT_HELMET = "Desert Helmet";
    public string ID_ITEM_DESCRIPTION_DESERT_HELMET = "Standard issue Desert Camouflage Helmet.";
    public string ID_ITEM_NAME_DESERT_KEVLAR = "Desert Kevlar";
    public string ID_ITEM_DESCRIPTION_DESERT_KEVLAR = "Standard issue Desert Camouflage Kevlar vest and matching pants.";
    #endregion

    #region COPY
    public string ID_SUB_TEXT_BRIEFING = "Mayhem HQ";///GENERIC
    public string ID_BRIEFING_NAME = "Briefing";///GENERIC
    /// <summary>
    /// "Mission " followed by the slot.
    /// </summary>
    public string ID_MISSION = "Mission [INSERT]";///GENERIC
    public string ID_BOSS_MISSION = "Boss Mission";///GENERIC
    public string ID_VACATION = "Vacation";///GENERIC
    public string ID_FINALE = "Finale";///GENERIC
    // LEVEL NAMES
    public string ID_MAJOR_MAYHEM_HQ = "Major Mayhem HQ";
    /// <summary>
    /// Level names. The five ID_SURVIVAL_ fields below reference ID_OCEAN, ID_JUNGLE,
    /// ID_ALPINE_RAIL, ID_ROCKET_BASE and ID_MOON by name.
    /// </summary>
    public string ID_OCEAN = "Ocean";
    public string ID_JUNGLE = "Jungle";
    public string ID_ALPINE_RAIL = "Alpine Rail";
    public string ID_ROCKET_BASE = "Rocket Base";
    public string ID_ROCKET_SHIP = "Rocket Ship";
    /// <summary>
    /// The ID says MOON, but the value is "Lunar Lair". ID_SURVIVAL_MOON picks up this text through
    /// its reference, so it reads "Lunar Lair Levels".
    /// </summary>
    public string ID_MOON = "Lunar Lair";
    public string ID_TROPICAL_ISLAND = "Tropical Island";
	// SURVIVAL MODE:
	public string ID_SURVIVAL_OCEAN = "[ID_OCEAN] Levels";
    /// <summary>
    /// The referenced level name comes first, then " Levels". For example, this one reads "Jungle
    /// Levels".
    /// </summary>
    public string ID_SURVIVAL_JUNGLE = "[ID_JUNGLE] Levels";
    public string ID_SURVIVAL_ALPINE_RAIL = "[ID_ALPINE_RAIL] Levels";
    public string ID_SURVIVAL_ROCKET_BASE = "[ID_ROCKET_BASE] Levels"; 
    public string ID_SURVIVAL_MOON = "[ID_MOON] Levels";
    public string ID_SURVIVAL_ALL = "Mixed Up Levels";
	// MODE SELECT
	public string ID_MODE_SURVIVAL = "SURVIVAL";
	/// <summary>
	/// Pairs with ID_MODE_SURVIVAL just above it, both uppercase.
	/// </summary>
	public string ID_MODE_STORY = "STORY";
	// LEVEL INFO
	//DAILY PRIZES
	public string ID_DAILY_PRIZES = " Daily\nPrizes";
	public string ID_TIME_REMAINING = "Time Remaining";
	public string ID_NOT_SIGNED_IN = "Not Signed In";
	public string ID_HIGHSCORE = "Highscore";
	public string ID_POSITION = "Position";
	// WEAPON UNLOCK SCREEN
	public string ID_WEAPON_TIER_LOCKED = "Buy [INSERT] to unlock the <nobr>[INSERT]</nobr>.\n\n[INSERT] to go.";
    #endregion

    #region STORY
    // INTRO CREDITS
    public string ID_INTRO_CREDIT_1 = "<size=+0.5>Starlight Forge Games</size> Presents...";
    /// <summary>
    /// Both credit lines enlarge the credited names by +0.5.
    /// </summary>
    public string ID_INTRO_CREDIT_2 = "a <size=+0.5>Jordan Pell</size> and <size=+0.5>Morgan Tasker</size> game...";
    #endregion

    #region FREE REWARDS
    /// <summary>
    /// The button texts use uppercase words and the DESCRIPTION texts use mixed case. Each ends
    /// with one slot.
    /// </summary>
    public string ID_BONUS_CURRENCY_AD_REWARD_BUTTON_TEXT = "BONUS [INSERT]";
    public string ID_DAILY_CURRENCY_AD_REWARD_BUTTON_TEXT = "DAILY [INSERT]";
    public string ID_DAILY_CURRENCY_AD_REWARD_DESCRIPTION = "Daily [INSERT]";
    public string ID_BONUS_CURRENCY_AD_REWARD_DESCRIPTION = "Bonus [INSERT]";
    /// <summary>
    /// The slot is the last word of the sentence.
    /// </summary>
    public string ID_AD_CANCELLED_MESSAGE = "Finish a sponsored video to claim your [INSERT]";
    public string ID_NO_REWARDED_VIDEOS_TRY_AGAIN_POPUP = "Sorry, no sponsored videos are available at the moment.\n\nPlease try again later.";
    public string ID_AD_NO_INTERNET_POPUP = "No internet connection!\n\nTo earn rewards from sponsored videos connect to the internet and try again.";
    public string ID_CASE_NO_INTERNET = "No internet connection!\n\nPlease connect to the internet and try again.";
    #endregion
    #region TUTORIAL
    public string ID_DANGER = "Danger!";
    /// <summary>
    /// Tutorial labels are fixed text with no slots.
    /// </summary>
    public string ID_TUTORIAL_DISMISS = "GOT IT!!";
    public string ID_TUTORIAL_NEXT = "NEXT";
    public string ID_TUTORIAL_JUMP_01 = "Swipe up to Jump.";
    public string ID_TUTORIAL_CLIMB_01 = "Swipe up to Climb.";
    public string ID_TUTORIAL_JUMP_HAZARD_01 = "Major,\nTime your jump to get over hazards!";
    /// <summary>
    /// Opening half of a highlight pair closed by ID_TUTORIAL_HIGHLIGHT_END. Tutorial values wrap
    /// highlighted phrases between the two bracketed names.
    /// </summary>
    public string ID_TUTORIAL_HIGHLIGHT = "<nobr><color=#FFD531FF></nobr>";
    public string ID_TUTORIAL_HIGHLIGHT_END = "</color>";
    public string ID_TUTORIAL_SHOOTING_01 = "Tap enemies\nto shoot them dead!";
    public string ID_TUTORIAL_SHOOTING_02 = "Sorry Major,\nThat surprise will have to wait...";
    public string ID_TUTORIAL_DANGER_01 = "Major! You are vulnerable when shooting.";
    /// <summary>
    /// The phrase between [ID_TUTORIAL_HIGHLIGHT] and [ID_TUTORIAL_HIGHLIGHT_END] is the
    /// highlighted part. Each opening reference must have its closing one.
    /// </summary>
    public string ID_TUTORIAL_DANGER_02 = "Avoid [ID_TUTORIAL_HIGHLIGHT]Accurate Red Bullets[ID_TUTORIAL_HIGHLIGHT_END].\nThey will hurt you!";
    /// <summary>
    /// Holds two highlight pairs, both opened and closed in turn.
    /// </summary>
    public string ID_TUTORIAL_DANGER_03 = "Stop shooting to [ID_TUTORIAL_HIGHLIGHT]Take Cover[ID_TUTORIAL_HIGHLIGHT_END]\n from [ID_TUTORIAL_HIGHLIGHT]Accurate Red Bullets[ID_TUTORIAL_HIGHLIGHT_END]!";
    public string ID_TUTORIAL_DANGER_04 = "Good job, Major!\n Now, Get To The Chopper!";
    public string ID_TUTORIAL_DANGER_06 = "Nice work, Major!\nI think you've got the hang of this!";
    public string ID_TUTORIAL_DANGER_DEFLECTION_01 = "Deflecting Red Bullets is cleaver way to avoid harm but I'm trying to show you how to use cover.";
    public string ID_TUTORIAL_DANGER_COMPLETE = "Great!\nStay safe, Major.";
    public string ID_TUTORIAL_LISTEN = "Listen to me!\nI'm trying to help...";
    public string ID_TUTORIAL_VULNERABLE = "Vulnerable";
    public string ID_TUTORIAL_SAFE = "Safe";
    public string ID_TUTORIAL_GRENADE_01 = "Look out, Major! He has a [ID_TUTORIAL_HIGHLIGHT]Grenade![ID_TUTORIAL_HIGHLIGHT_END]";
    public string ID_TUTORIAL_GRENADE_02 = "You are safe from [ID_TUTORIAL_HIGHLIGHT]Grenades[ID_TUTORIAL_HIGHLIGHT_END] when you [ID_TUTORIAL_HIGHLIGHT]take cover.[ID_TUTORIAL_HIGHLIGHT_END]";
    public string ID_TUTORIAL_GRENADE_03 = "You can [ID_TUTORIAL_HIGHLIGHT]throw Grenades back![ID_TUTORIAL_HIGHLIGHT_END]\nHold down to aim...\n...Release to throw!";
    public string ID_TUTORIAL_GRENADE_SHOT = "Grenades can be intercepted but they can also be thrown back!";
    public string ID_TUTORIAL_GRENADE_HIT_01 = "Ouch!\nGrenades hit you when you're shooting!";
    public string ID_TUTORIAL_GRENADE_04 = "Nice throw, Major!\nI think you've got the hang of this!";
    public string ID_TUTORIAL_GRENADE_05 = "Throw a grenade back at the enemy!";
    public string ID_TUTORIAL_GRENADE_06 = "Stop shooting to catch a Grenade!";
    public string ID_TUTORIAL_MISSILE_01 = "Look out, Major!\nHe has a [ID_TUTORIAL_HIGHLIGHT]Missile[ID_TUTORIAL_HIGHLIGHT_END] launcher!";
    public string ID_TUTORIAL_MISSILE_02 = "[ID_TUTORIAL_HIGHLIGHT]Missiles[ID_TUTORIAL_HIGHLIGHT_END] always hit.\n[ID_TUTORIAL_HIGHLIGHT]Shoot them down![ID_TUTORIAL_HIGHLIGHT_END]";
    public string ID_TUTORIAL_MISSILE_03 = "Nice shot, Major!\nYou are such a fast learner!";
    public string ID_TUTORIAL_MISSILE_04 = "Nice shot, Major!\nI think you've got the hang of this!";
    public string ID_TUTORIAL_MISSILE_HIT_01 = "Ouch! [ID_TUTORIAL_HIGHLIGHT]Missiles[ID_TUTORIAL_HIGHLIGHT_END] always hit, you must [ID_TUTORIAL_HIGHLIGHT]shoot them down![ID_TUTORIAL_HIGHLIGHT_END]";
    public string ID_TUTORIAL_HEALTH_01 = "Ouch! [ID_TUTORIAL_HIGHLIGHT]Red Bullets[ID_TUTORIAL_HIGHLIGHT_END] remove your armour.";
    public string ID_TUTORIAL_HEALTH_HELMET = "You [ID_TUTORIAL_HIGHLIGHT]lost your Helmet[ID_TUTORIAL_HIGHLIGHT_END].\nThe next hit will remove your body armour!";
    public string ID_TUTORIAL_HEALTH_02 = "Oh No! You [ID_TUTORIAL_HIGHLIGHT]lost your Body Armour[ID_TUTORIAL_HIGHLIGHT_END]. A final hit will kill you!";
    public string ID_TUTORIAL_HEALTH_03 = "Major, It cannot be!";
    public string ID_TUTORIAL_REVIVE_01 = "Use a [ID_TUTORIAL_HIGHLIGHT]Robo Revive[ID_TUTORIAL_HIGHLIGHT_END] to survive.";
    /// <summary>
    /// The [INSERT] slot sits inside the highlight pair, so the filled value takes the highlight
    /// too.
    /// </summary>
    public string ID_TUTORIAL_REVIVE_02 = "Robo Revives make you [ID_TUTORIAL_HIGHLIGHT]invincible for [INSERT][ID_TUTORIAL_HIGHLIGHT_END].";
    public string ID_TUTORIAL_REWARD_DOUBLER_01 = "You can earn new [ID_TUTORIAL_HIGHLIGHT]Weapons[ID_TUTORIAL_HIGHLIGHT_END], [ID_TUTORIAL_HIGHLIGHT]Costumes[ID_TUTORIAL_HIGHLIGHT_END] and [ID_TUTORIAL_HIGHLIGHT]Upgrades[ID_TUTORIAL_HIGHLIGHT_END] twice as fast if you [ID_TUTORIAL_HIGHLIGHT]Double Rewards[ID_TUTORIAL_HIGHLIGHT_END]!";
    public string ID_TUTORIAL_HOSTAGE_DONT_SHOOT = "Don't Shoot!";
    public string ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE = "[ID_TUTORIAL_HIGHLIGHT]Rescue friends[ID_TUTORIAL_HIGHLIGHT_END] by shooting their captors!";
    public string ID_TUTORIAL_HOSTAGE_DEAD = "Oh no!\nShooting friends is never a good thing...";
    public string ID_TUTORIAL_WEAPON_AUTOMATIC = "Your weapon is automatic. [ID_TUTORIAL_HIGHLIGHT]Hold down for rapid fire![ID_TUTORIAL_HIGHLIGHT_END]";
    /// <summary>
    /// Same colour value as the tutorial highlight. The unlock tutorial values wrap their phrases
    /// between this field and ID_UNLOCK_HIGHLIGHT_END.
    /// </summary>
    public string ID_UNLOCK_HIGHLIGHT = "<color=#FFD531FF>";
    public string ID_UNLOCK_HIGHLIGHT_END = "</color>";
    public string ID_TUTORIAL_UNLOCK_GUN_01 = "Welcome to the Armory.\nHere you can [ID_UNLOCK_HIGHLIGHT]Unlock Weapons![ID_UNLOCK_HIGHLIGHT_END]";
    /// <summary>
    /// The slot sits inside the unlock highlight, after "Unlock the".
    /// </summary>
    public string ID_TUTORIAL_UNLOCK_GUN_03 = "Go on, give it a go!\n[ID_UNLOCK_HIGHLIGHT]Unlock the [INSERT].[ID_UNLOCK_HIGHLIGHT_END]";
    public string ID_TUTORIAL_UNLOCK_GUN_04 = "Great, Major.\n[ID_UNLOCK_HIGHLIGHT]Continue[ID_UNLOCK_HIGHLIGHT_END] to the mission and give them hell!";
    /// <summary>
    /// Two slots: the first after "You have", outside the highlight, and the second inside it after
    /// "purchase the".
    /// </summary>
    public string ID_TUTORIAL_UNLOCK_GUN_AFFORDABLE_01 = "You have [INSERT], enough to [ID_UNLOCK_HIGHLIGHT]purchase the [INSERT][ID_UNLOCK_HIGHLIGHT_END]! I've highlighted it for you!";
    public string ID_TUTORIAL_OPEN_OUTFITS_01 = "Welcome back, Major!\nDid you know you can customise your look?";
    public string ID_TUTORIAL_OPEN_OUTFITS_02 = "Go on, give it a go!\n[ID_UNLOCK_HIGHLIGHT]Tap the outfit button[ID_UNLOCK_HIGHLIGHT_END] below.";
    public string ID_TUTORIAL_PICKUP = "Rescued friends\ngive you rewards!\nTap it to collect.";
    /// <summary>
    /// Each death tip begins with "Pro Tip: " and has no slot.
    /// </summary>
    public string ID_TIP_DEATH_COVER_BULLET = "Pro Tip: Stop shooting to take cover from Red Bullets.";
    public string ID_TIP_DEATH_COVER_GRENADES = "Pro Tip: Stop shooting to take cover from Grenades.";
    public string ID_TIP_DEATH_COVER_MISSILE = "Pro Tip: Missiles always hit, you must shoot them down!";
    public string ID_TIP_DEATH_RUN_N_GUN = "Pro Tip: Swipe up to jump over Red Bullets while running.";
    public string ID_TIP_DEATH_VEHICLE = "Pro Tip: Swipe up to dodge Red Bullets while in vehicles.";
    public string ID_TIP_DEATH_HAZARD = "Pro Tip: Swipe up to jump over hazards.";
    #endregion
    #region LEVEL SCRIPT MESSAGES
    // MISSION 1: HQ
    public string ID_GIRLFRIEND_INTRO_01 = "Major,\nI'm glad we got away from all the mayhem.";
    public string ID_GIRLFRIEND_INTRO_02 = "You can't beat a good vacation don't you think?";
    public string ID_GIRLFRIEND_INTRO_03 = "Oh no, Evil villains!";
    public string ID_GIRLFRIEND_INTRO_04 = "save our vacation, Major!";
    /// <summary>
    /// Story dialogue is grouped by mission under comment headings and numbered by suffix. Some
    /// lines use nobr to keep a phrase on one line, as in ID_BRIEFING_OCEAN_03.
    /// </summary>
    public string ID_BRIEFING_OCEAN_01 = "Major, Baron Bear Armsnikov is up to his old tricks!";
    public string ID_BRIEFING_OCEAN_02 = "He and his navy of aqua ninja are in the ocean...";
    public string ID_BRIEFING_OCEAN_03 = "...trying to steal a <nobr>giant death missile!</nobr>";
    public string ID_BRIEFING_OCEAN_04 = "Go to the Ocean and sink his plan.";
    public string ID_BRIEFING_MAJOR_YES = "I'm on it!";
    public string ID_BRIEFING_OCEAN_05 = "The fate of the world...";
    public string ID_BRIEFING_OCEAN_06 = "...and our vacation depends on it!";
    public string ID_BRIEFING_MAJOR_EXCLAIM = "!!!";
    // MISSION 2: OCEAN
    public string ID_INTERLUDE_OCEAN_01 = "Arrrgh, Major!\nMy Navy cannot be stopped!";
    public string ID_INTERLUDE_OCEAN_02 = "The giant death missile will be mine!";
    public string ID_INTERLUDE_OCEAN_03 = "Arrrgh, Major!\nI Can't believe you made it this far!";
    public string ID_INTERLUDE_OCEAN_04 = "I'll just have to stop you myself!";
    public string ID_INTERLUDE_OCEAN_05 = "This is the end, Major!";
    public string ID_INTERLUDE_OCEAN_06 = "Noooo!";
    // MISSION 3: JUNGLE
    public string ID_BRIEFING_JUNGLE_01 = "Well done, Major!";
    public string ID_BRIEFING_JUNGLE_02 = "We defeated Baron Bear and his navy of aqua ninja...";
    public string ID_BRIEFING_JUNGLE_03 = "...but they moved the <nobr>giant death missile</nobr> to the Jungle!";
    public string ID_BRIEFING_JUNGLE_04 = "<nobr>Commander T. Rex</nobr> and some local mercenaries are protecting it.";
    public string ID_BRIEFING_JUNGLE_05 = "Find and destroy the <nobr>giant death missile</nobr>...";
    public string ID_BRIEFING_JUNGLE_06 = "...and end <nobr>Commander T. Rex</nobr> for good!";
    public string ID_BRIEFING_JUNGLE_07 = "Hurry Major, before it's too late...";
    public string ID_BRIEFING_JUNGLE_08 = "...for our vacation!";
    public string ID_BRIEFING_MAJOR_SPEECHLESS = "......";
    public string ID_INTERLUDE_JUNGLE_01 = "The giant death missile!\nDestroy it, Major!";
    public string ID_BOSS_JUNGLE_01 = "Major dare fight Rex!";
    public string ID_BOSS_JUNGLE_02 = "Rex squish puny Major into food paste!";
    public string ID_BOSS_JUNGLE_03 = "Rex like Major...";
    public string ID_BOSS_JUNGLE_04 = "...so Rex Eat Major!";
    public string ID_BOSS_JUNGLE_05 = "Rex likes to play with his food.";
    public string ID_BOSS_JUNGLE_07 = "Yummy, Yummy, In Rex Tummy! Hahaha!";
    // MISSION 4: ALPINE RAIL
    public string ID_BRIEFING_ALPINE_RAIL_01 = "While you rumbled in the Jungle...";
    public string ID_BRIEFING_ALPINE_RAIL_02 = "...I discovered more Evil Villains Corp activity.";
    public string ID_BRIEFING_ALPINE_RAIL_03 = "Loco-Joe is moving stolen Space Rockets to a secret hideout!";
    public string ID_BRIEFING_ALPINE_RAIL_04 = "Defeat Loco-Joe and derail his plan!";
    public string ID_BRIEFING_ALPINE_RAIL_05 = "Hurry Major...";
    public string ID_BRIEFING_ALPINE_RAIL_06 = "...before he derails our vacation for good!";
    public string ID_BOSS_ALPINE_RAIL_01 = "This is the end of the line for you, Major!";
    public string ID_BOSS_ALPINE_RAIL_02 = "Choo, choo, choose your next moves wisely, Major!";
    public string ID_BOSS_ALPINE_RAIL_03 = "You are proving toot, toot, too much trouble, Major!";
    public string ID_BOSS_ALPINE_RAIL_04 = "Noooooo!";
    // MISSION 5: ROCKET BASE
    public string ID_BRIEFING_ROCKET_BASE_01 = "Great job, Major!";
    public string ID_BRIEFING_ROCKET_BASE_02 = "We've taken away some of their steam, but it's still not over.";
    public string ID_BRIEFING_ROCKET_BASE_03 = "Loco-Joe was heading to a Secret Evil Villains Rocket Base!";
    public string ID_BRIEFING_ROCKET_BASE_04 = "Infiltrate the Secret Evil Villains Rocket Base...";
    public string ID_BRIEFING_ROCKET_BASE_05 = "...and discover who is behind all this Mayhem!";
    public string ID_BRIEFING_ROCKET_BASE_06 = "Oh and Major...";
    public string ID_BRIEFING_ROCKET_BASE_07 = "...Do you think we can get our vacation days back?";
    public string ID_BOSS_ROCKETBASE_01 = "Intruder alert! Access Denied!";
    public string ID_BOSS_ROCKETBASE_02 = "Danger! Danger!";
    public string ID_BOSS_ROCKETBASE_03 = "I will show you the error of your ways!";
    public string ID_BOSS_ROCKETBASE_04 = "I calculate 0% chance of success!";
    public string ID_BOSS_ROCKETBASE_05 = "Fatal Error!\nContact tech support...";
    // MISSION 6: ROCKET SHIP
    public string ID_INTERLUDE_ROCKET_BASE_01 = "Hahaha, it is I, The President of Space!";
    public string ID_INTERLUDE_ROCKET_BASE_02 = "I see you've discovered my...";
    public string ID_INTERLUDE_ROCKET_BASE_03 = "...Secret Evil Villains Rocket Base!";
    public string ID_INTERLUDE_ROCKET_BASE_04 = "Good thing I'm prepared for you, Major!";
    public string ID_INTERLUDE_ROCKET_BASE_05 = "How did you plan stop me when you're on Earth...";
    public string ID_INTERLUDE_ROCKET_BASE_06 = "...and I am on the Moon! Muhuhahahaha!";
    public string ID_INTERLUDE_ROCKET_BASE_07 = "Find a way to the Moon, Major Mayhem!";
    public string ID_INTERLUDE_ROCKET_BASE_08 = "You're my only hope!";
    // MISSION 7: MOON LAIR
    public string ID_MOONBOSS_TALK_01 = "You've come quite far enough, Major!";
    public string ID_MOONBOSS_TALK_02 = "I'm just getting warmed up!";
    public string ID_MOONBOSS_TALK_03 = "You will never survive my Mecha Moon Bear!!";
    /// <summary>
    /// The 03b suffix sits between the numbered talk lines, and 05b does the same below.
    /// </summary>
    public string ID_MOONBOSS_TALK_03b = "Is that the best you've got?!";
    public string ID_MOONBOSS_TALK_04 = "You are too late, Major!";
    public string ID_MOONBOSS_TALK_05 = "Watch as I destroy the Earth...";
    public string ID_MOONBOSS_TALK_05b = "...And destroy your vacation!";
    public string ID_MOONBOSS_TALK_06 = "No! You've destroyed my beautiful toy!";
    public string ID_MOONBOSS_TALK_07 = "NOOOOO!";
    public string ID_GIRLFRIEND_MOON_01 = "Use that conveniently placed Jet Pack, Major!";
    public string ID_GIRLFRIEND_MOON_02 = "Destroy the power pylon Major!";
    public string ID_GIRLFRIEND_MOON_03 = "Take out that power pylon!";
    public string ID_GIRLFRIEND_MOON_04 = "These are the last power pylons! Take 'em out!";
    public string ID_GIRLFRIEND_MOON_05 = "Shoot the core, Major!";
    public string ID_GIRLFRIEND_ESCAPE_MOON_01 = "Get out of there, Major! The Moon is going to blow!";

    // MISSION 8: ESCAPE MOON
    public string ID_YOU_ARE_HERE = "YOU <size=-0.3>are</size> HERE";
    public string ID_BEAR_INTRO_01 = "";
    /// <summary>
    /// The first line shows a size 3 warning, and the second line a dashed status. HUD2 uses the
    /// same layout.
    /// </summary>
    public string ID_CRASH_SEQUENCE_HUD = "<size=3>WARNING!</size>\n- NAVIGATION FAILURE -";
    public string ID_CRASH_SEQUENCE_HUD2 = "<size=3>WARNING!</size>\n- CRASH IMMINENT -";
    public string ID_CRASH_SEQUENCE_HUD3 = "<size=3>O.M.G!</size>";
    public string ID_CRASH_SEQUENCE_GIRLFRIEND = "Hold on, Major!\nWithout you our vacation will be lost forever!";

    // MISSION 9: THE CRASH
    public string ID_BOSS_PRESIENT_01 = "If I can't be president of the world...";
    public string ID_BOSS_PRESIENT_02 = "...then there won't be a world!";
    // GAME COMPLETE
    public string ID_GIRLFRIEND_ENDING_01 = "Oh no, Major!!!";
    public string ID_GIRLFRIEND_ENDING_02 = "I hope he's ok...";
    public string ID_GIRLFRIEND_ENDING_03 = "O.M.G. Could it be?";
    public string ID_GIRLFRIEND_ENDING_04 = "You did it Major!";
    public string ID_GIRLFRIEND_ENDING_05 = "You saved our vacation!";
    public string ID_GIRLFRIEND_ENDING_06 = "I was really worried about it for a minute.";
    public string ID_GIRLFRIEND_ENDING_07 = "...And you! I was worried about you too!";
    public string ID_GIRLFRIEND_ENDING_08 = "Come on Major, It's been a long day...";
    public string ID_GIRLFRIEND_ENDING_09 = "...Let's go home.";

    #endregion

    #region GIFTS
    /// <summary>
    /// The slot follows "gifted us".
    /// </summary>
    public string ID_GIFT_CURRENCY_FROM_DEVELOPER_01 = "Wow, Major!\nStarlight Forge has gifted us [INSERT]!";
    public string ID_GIFT_CURRENCY_FROM_DEVELOPER_02 = "I can't wait to see what you spend it on!";
    #endregion
    #region HELP
    public string ID_HELP_DESTROY_TURRET = "Destroy the Gun Turret, Major!";
    public string ID_HELP_DESTROY_DOOR_SWITCH = "Shoot the button to gain access, Major!";
    public string ID_HELP_DESTROY_WEAPONS = "Destroy those weapons, Major!";
    /// <summary>
    /// References [ID_ICON_MEDAL], so the medal sprite appears right before "medals".
    /// </summary>
    public string ID_HELP_EARN_MEDALS = "Earn [ID_ICON_MEDAL]medals by completing the three medal score objectives on each level.";
    #endregion
    #region DEALS
    // SPECIAL OFFERS
    public string ID_SPECIAL_OFFER_01 = "Big Deal!";
    public string ID_SPECIAL_OFFER_02 = "Major Deal!";
    /// <summary>
    /// The offer sub texts are fixed phrases with no slots.
    /// </summary>
    public string ID_LIMITED_TIME_OFFER_SUB_TEXT = "Expires in";
    public string ID_EXPIRING_OFFER_SUB_TEXT = "Offer expiring...";
    public string ID_LAST_CHANCE_OFFER_SUB_TEXT = "Last chance...";
    public string ID_ONE_INSTANT_OFFER_SUB_TEXT = "Instant offer";
    /// <summary>
    /// A colour tag tints the whole phrase red.
    /// </summary>
    public string ID_ONE_TIME_OFFER_SUB_TEXT = "<color=red>One time offer!</color>";
    public string ID_ONE_TIME_OFFER_SUB_TEXT_CALL_TO_ACTION_01 = "Don't Miss Out!";
    public string ID_ONE_TIME_OFFER_SUB_TEXT_CALL_TO_ACTION_02 = "YOLO!";
    /// <summary>
    /// The whole value references ID_BUY_NOW, so it reads "BUY NOW!".
    /// </summary>
    public string ID_ONE_TIME_OFFER_SUB_TEXT_CALL_TO_ACTION_03 = "[ID_BUY_NOW]";
    public string ID_SPECIAL_OFFER_CALL_TO_ACTION_01 = "[ID_BUY_NOW]"; //Buy Now!
    public string ID_SPECIAL_OFFER_CALL_TO_ACTION_02 = "Be a Hero!";
    public string ID_SPECIAL_OFFER_CALL_TO_ACTION_03 = "O.M.G!";
    /// <summary>
    /// The slot follows a capital X, both enlarged by +3.5, and "VALUE" sits on the next line. For
    /// example, 3 reads as a large X3 above VALUE.
    /// </summary>
    public string ID_SPECIAL_OFFER_VALUE = "<size=+3.5>X[INSERT]</size>\nVALUE";
    /// <summary>
    /// The slot is followed by a percent sign, with "OFF" on the next line. For example, 50 reads
    /// as 50% above OFF.
    /// </summary>
    public string ID_SPECIAL_OFFER_PERCENT_OFF = "[INSERT]%\nOFF";
    // FREE OFFERS
    public string ID_FREE_OFFER_POPUP = "FREE REWARD!";
    /// <summary>
    /// A light grey superscript "REWARD" comes before "CASE".
    /// </summary>
    public string ID_FREE_OFFER_REWARD_CASE = "<color=#DDDDDD><sup>REWARD</sup></color> CASE";
    /// <summary>
    /// The amounts here are written into the text, not filled through a slot, so changing an amount
    /// means editing this value.
    /// </summary>
    public string ID_FREE_OFFER_GEMS = "<color=#DDDDDD>2</color> GEMS";
    public string ID_FREE_OFFER_COINS = "<color=#DDDDDD>500</color> COINS<sup>S</sup>";
    public string ID_FREE_OFFER_REWARD_CASE_DESCRIPTION = "Have a reward case on the house, there could be all kinds of goodies in there!";
    public string ID_FREE_OFFER_GEMS_DESCRIPTION = "Use these free gems to speed unlocks and buy coins and energy";
    public string ID_FREE_OFFER_COINS_DESCRIPTION = "Free coins for your efforts! Don't spend them all at once, or do!";

    /// <summary>
    /// Same text as ID_SPECIAL_OFFER_01 and _02, but held in separate fields that do not follow
    /// each other's edits.
    /// </summary>
    public string ID_IAP_CALLOUT_01 = "Big Deal!";
    public string ID_IAP_CALLOUT_02 = "Major Deal!";
    #endregion
    #region STORE
    public string ID_STORE_HEADING = "STORE";
    public string ID_STORE_SPECIAL_OFFERS = "MAJOR DEALS";
    /// <summary>
    /// References [ID_ICON_TIMER], which puts the Clock02 sprite before "limited time offers".
    /// </summary>
    public string ID_STORE_HELP_SPECIAL_OFFERS = "Boost your fun! Take advantage and get great value with these [ID_ICON_TIMER]limited time offers!";
    public string ID_STORE_DAILYITEMS = "DAILY ITEMS";
    public string ID_STORE_HELP_BLUEPRINTS = "Daily [ID_ICON_BLUEPRINT] blueprints assemble and upgrade weapons!";
    /// <summary>
    /// References four icon fields in turn: gems, coins, energy and the timer.
    /// </summary>
    public string ID_STORE_HELP_GEMS = "Use [ID_ICON_CURRENCYGEMS]gems to buy weapons, [ID_ICON_CURRENCYCOINS]coins, [ID_ICON_CURRENCYENERGY]energy and skip [ID_ICON_TIMER]timers!";
    public string ID_STORE_HELP_COINS = "Use [ID_ICON_CURRENCYCOINS]coins to purchase daily [ID_ICON_BLUEPRINT]blueprints, assemble and upgrade weapons.";
    public string ID_STORE_HELP_ENERGY = "Use [ID_ICON_CURRENCYENERGY]energy to play missions and revive the  Major when killed in action!";
    #endregion 
    #region OFFLINE
    /// <summary>
    /// The energy icon and slot come before " READY!". For example, 5 reads as the energy sprite
    /// followed by 5 READY!.
    /// </summary>
    public string ID_NO_INTERNET_ENERGY_PENDING = "[ID_ICON_CURRENCYENERGY][INSERT] READY!";
    public string ID_NO_INTERNET_ENERGY_TIMER = "NO INTERNET";
	/// <summary>
	/// One slot, with the energy icon referenced twice: once before the slot and once before
	/// "energy" in the smaller second paragraph.
	/// </summary>
	public string ID_INTERNET_NEEDED_ENERGY = "<size=+0.5>[ID_ICON_CURRENCYENERGY][INSERT] energy</size> <color=white> is ready to be collect!\n\n<size=-0.5>Connected to the internet to collect generated [ID_ICON_CURRENCYENERGY]energy.</size></color>";
    /// <summary>
    /// Uses the same colour value as ID_ENABLE_OFFLINE_MODE_STORE below.
    /// </summary>
    public string ID_ENABLE_OFFLINE_MODE = "<color=#FDBE2CFF>Enable offline mode by making any in app purchase.</color>";
    public string ID_ENABLE_OFFLINE_MODE_STORE = "<color=#FDBE2CFF>Make any purchase to enable offline mode. Start timers, open reward cases and regenerate energy when not connected to the internet.</color>";
    #endregion
    #region GAME COMPLETE
    /// <summary>
    /// Several paragraphs separated by blank lines, with no slots.
    /// </summary>
    public string ID_GAME_COMPLETE_MESSAGE = "Thank you for playing Major Mayhem!\nWe hope you enjoyed the game.\n\nYour mission is not over, Major!\nUnlock all the weapons and earn all the mission stars!";
    public string ID_GAME_COMPLETE_BUTTON = "I'm on it!";
    #endregion 
    #region EXIT GAME
    /// <summary>
    /// The game title is spelled out rather than referenced.
    /// </summary>
    public string ID_EXIT_GAME_POPUP = "Are you sure you want to close Major Mayhem 2?";
    public string ID_EXIT = "Close";
    public string ID_PRIVACY_POLICY = "View our Privacy Policy";
    #endregion
    #region ONLINE UPDATE
    public string ID_ONLINE_UPDATE_MESSAGE = "To compete online you need to\n<size=+0.5><color=#24D5FDFF>update Major Mayhem 2.</size></color>";
    public string ID_PLAY_ANYWAY = "Play Offline";
    public string ID_UPDATE = "Update";
    #endregion
    #region LEADERBOARD PRIZE
    /// <summary>
    /// "Top " followed by the slot and " Prize". For example, 10 reads as Top 10 Prize.
    /// </summary>
    public string ID_LEADERBOARD_PRIZE_TITLE = "Top [INSERT] Prize";
    /// <summary>
    /// First place is written out with a superscript "st" and no slot.
    /// </summary>
    public string ID_LEADERBOARD_FIRST_PLACE_PRIZE_TITLE = "1<sup>st</sup> Place Prize";
    /// <summary>
    /// The leading space and the newline are part of the value, and the slot sits after "top".
    /// </summary>
    public string ID_LEADERBOARD_PRIZE_DESCRIPTION = " Finish in the top [INSERT] to\nearn this amazing prize!";
    public string ID_LEADERBOARD_FIRST_PLACE_PRIZE_DESCRIPTION = " Finish in first place to\nearn this amazing prize!";
    public string ID_LEADERBOARD_PRIZE_TITLE_NO_PRIZE = "Better luck next time";
    public string ID_LEADERBOARD_PRIZE_TITLE_LOADING = "Loading Leaderboards...";
    #endregion
    #region SURVIVAL MODE
    /// <summary>
    /// A lowercase "lv" followed by the slot at normal size. ID_WEAPON_LEVEL_SHORT enlarges its
    /// slot instead.
    /// </summary>
    public string ID_SURVIVAL_LEVEL_COUNTER = "lv[INSERT]";
    public string ID_DAILY_BLUEPRINTS_UPDATED = "New Daily Blueprints are available!";
    public string ID_GO_TO_STORE = "Take a look";
    public string ID_SURVIVAL_OFFER_POPUP = "SURVIVAL PRIZE!";
    public string ID_SURVIVAL_COMPLETION_PRIZE = "Daily Challenge!";
    /// <summary>
    /// The white lead-in is followed by the challenge name enlarged by +1.5.
    /// </summary>
    public string ID_SURVIVAL_COMPLETION_PRIZE_DESCRIPTION = "<color=white>You completed the daily</color> <size=+1.5>Survival Challenge!</size>";
    public string ID_SURVIVAL_COMPLETION_PRIZE_HEADING = " Completion Challenge!";
    /// <summary>
    /// Fixed text with no slot. ID_SURVIVAL_TOP just below holds the slot-based "TOP" label.
    /// </summary>
    public string ID_SURVIVAL_FRIST_PRIZE = "FIRST PLACE!";
    public string ID_SURVIVAL_TOP = "TOP [INSERT]";
    public string ID_SURVIVAL_ENERGY_ITEM = "<color=white>to</color> play survival mode"; 
	/// <summary>
	/// "Leaderboard" is shrunk by -1 and "Prize" is set in white.
	/// </summary>
	public string ID_LEADERBOARD_PRIZE_POPUP_HEADING = "<size=-1>Leaderboard</size> <color=white>Prize</color>";
    public string ID_LEADERBOARD_PRIZE_POPUP_PRIZE_PREFIX = "you won a";
    /// <summary>
    /// The slot is enlarged by +1.5 after the white "You came".
    /// </summary>
    public string ID_LEADERBOARD_PRIZE_POPUP_POSITION = "<color=white>You came</color> <size=+1.5>[INSERT]</size>";
    /// <summary>
    /// "Survival" and the round slot are both enlarged by +1.1, and the joining words are white.
    /// </summary>
    public string ID_LEADERBOARD_PRIZE_POPUP_MODE_ROUND = "<color=white>in</color> <size=+1.1>Survival</size> <color=white>round</color> <size=+1.1>[INSERT]</size>";

    /// <summary>
    /// The slot sits between two white phrases, after a line break.
    /// </summary>
    public string ID_LEADERBOARD_CONSOLATION = "<color=white>Let's do better next time, Major.\nHere's</color> [INSERT] <color=white>to help.</color>";
    public string ID_LEADERBOARD_CONSOLATION_HEADING = "<size=-1>Leaderboard</size> <color=white>Result</color>";

    /// <summary>
    /// Two slots separated by a slash. For example, 3 and 10 read as Mission 3/10.
    /// </summary>
    public string ID_SURVIVAL_MISSION_TEXT = "Mission [INSERT]/[INSERT]";
    public string ID_SURVIVAL_MISSION_MODE_NAME = "Survival";
    #endregion
    #region FRIENDS
    public string ID_FRIENDS_LEADERBOARD = "FRIENDS LEADERBOARD";
    public string ID_INVITE_FRIENDS = "Invite Friends";
    #endregion

    /// <summary>
    /// Sits outside every region.
    /// </summary>
    public string ID_LANGUAGE = "Language";
    
    /// <summary>
    /// Passes the prefix "DEF_" and the name "Default" to the Language base constructor and does
    /// nothing else. C# runs field initialisers before calling the base constructor, so every field
    /// above already holds its value while the Language constructor runs.
    /// </summary>
    public LanguageDefault() : base("DEF_", "Default") { }
}
