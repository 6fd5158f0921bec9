/*
 * Thumbnails of an item in several sizes. Each has its dimensions, URL, source item id and a
 * Content stream.
 */
namespace CrmAddin.SharePointLists.Api {
  using System.IO;
  public class Thumbnail {
    public int Height { get; set; }
    public string SourceItemId { get; set; }
    public string Url { get; set; }
    public int Width { get; set; }
    public Stream Content { get; set; }
  }

  public class ThumbnailSet {
    public string Id { get; set; }
    public Thumbnail Large { get; set; }
    public Thumbnail Medium { get; set; }
    public Thumbnail Small { get; set; }
    public Thumbnail Source { get; set; }
  }
}
