/// <summary>Requests passed between the main thread (Cs*) and the game thread (Cpp*).</summary>
public enum EThreadRequestType
{
    CsCreateUnit, CsCreateCity, CsCreateResource, CsUnitUpdateAttributes, CsSetPos, CsMoveUnit, CsPlaySpecialAnimation,
    CsChangeEra, CsOnBeginGame, CsOnBeginTurn, CsOnEndTurn, CsBreakEndTurn, CsMoveCamera, CsGameSleep,
    CsPlaySound, CsStopSound, CsSetLoadingProgress, CsSetRateGame, CsCallJavaMethod,
    CsRunSpaceStation, CsUpdateSpaceStationData, CsUICallback,
    CppEndTurn, CppCityControl, CppMoveUnit, CppRequestCityCombat, CppSendUnitControlEvent, CppShowSpaceStation,
}
