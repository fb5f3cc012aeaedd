/// <summary>
/// SIMPLE_TRANSITION is 0, so an unset field of this type holds it.
/// </summary>
public enum TransitionType
{
    SIMPLE_TRANSITION,
    FROM_ENLARGE_TO_REDUCE
}
