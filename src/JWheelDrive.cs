/// <summary>
/// Defines which wheels a drive force is applied to.
/// </summary>
public enum JWheelDrive
{
    /// <summary> Drive is only applied to front wheels. </summary> 
    Front,
    /// <summary> Drive is only applied to rear wheels. </summary>
    Back,
    /// <summary> Drive is applied to all wheels. </summary>
    All
}
