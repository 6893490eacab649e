// Also the index of a seat's objTypeBettings. BET: the player still has to act.
public enum ActionGameXiTo : byte { BET, CHECK, CALL, BET_1_4, BET_1_2, BET_X2, ALL_IN, FOLD }

public enum eSFSGameCMD : uint { GAME_PLAY_XITO = 1 }

public enum CauBinh3Instruction : byte { GAME_STATE_BEGIN = 1 }

public enum ECauBinh3State : byte { STATE_CHOING = 1 }

// Side_0: no seat.
public enum ESide { Side_0, Side_1, Side_2, Side_3, Side_4, Side_5 }

public enum CardState { None, DisCard }

// From the weakest hand to the strongest.
public enum Chi { MauThau, Doi, Thu, Sam, Sanh, Thung, CuLu, TuQuy, ThungPhaSanh }
