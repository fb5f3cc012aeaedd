/// <summary>
/// Requires each implementing type to provide one bool query, exists().
/// </summary>
public interface IMonoBehaviour
{
    bool exists();
}
