namespace Caltetix.Model
{
  /// <summary>
  ///   Summary description for BaseModel.
  /// </summary>
  public abstract class BaseModel
  {
    /// <summary>
    /// Protected so only derived models can be built.
    /// </summary>
    protected BaseModel()
    {
    }
  }
}
