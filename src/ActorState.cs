/// <summary>
/// Whether an actor is still in play. Actors start Alive; ActorHealth sets Dead at zero health.
/// </summary>
public enum ActorState
{
    Alive,
    Dead
}
