namespace RenveFen.Data {
  /// <summary>
  /// An object that carries additional data as JSON text.
  /// </summary>
  public interface IJsonDataObject {
    string JsonData { get; }
  }
}
