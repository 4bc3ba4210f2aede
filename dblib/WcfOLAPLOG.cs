// 看板記錄: 使用者於某頁某區塊的設定 (AreaIndex)
namespace dblib
{
  /// <summary>
  /// Plain data holder with five string properties, none initialized, so each starts as null.
  /// </summary>
  public class WcfOLAPLOG
  {
    public string Type { get; set; }
    public string LoginUserId { get; set; }
    public string Sel { get; set; }
    public string Area { get; set; }
    public string AreaIndex { get; set; }
  }
}
