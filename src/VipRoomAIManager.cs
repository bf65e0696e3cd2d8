/// <summary>
/// Characters of the VIP room: its dealers, the seated and walking guests and the quest
/// characters, as on the casino floor; the room has no guards or top-rank statues.
/// </summary>
public class VipRoomAIManager : CasinoAIManagerAbstract
{
}
