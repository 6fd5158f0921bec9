/*
 * Carries the text entered to compose a call, fixed at construction.
 */
namespace IXRIRIX.Domain.Models
{
  public class ComposeCallModel
  {
    public string Text { get; }

    public ComposeCallModel(string text)
    {
      this.Text = text;
    }

  }
}
