public enum InventoryType { KILLS, KEY, AMMO, LEVEL, COIN, HIGH_SCORE }

public enum AiType { USER, VILLAIN, HOSTAGE }

// Values are the animator's "ActionState" integers.
public enum ActionState { NONE, SHOOT_PISTOL, EAT, DIE }

// The sound manager's _sfx list holds one clip per value, in this order.
public enum SFX { BUTTON_CLICK, GUNSHOT, GUNSHOT_BLOCKED, GUN_EMPTY, ZOMBIE_GRUNT, ZOMBIE_EAT, HOSTAGE_FOLLOW_START, HOSTAGE_FOLLOW_END, USER_DIE }

public enum InputMode { UserDefault }

// Each name is the name of its GameState class (GameStateManager maps them with Type.GetType).
public enum GameStateID { GameState_Init, GameState_FE, GameState_ZombieChase, GameState_Running }
