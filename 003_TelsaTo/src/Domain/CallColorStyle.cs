/*
 * Plain data holder for a color rule: two integer color numbers, a column index, an untyped match
 * value, SQL text, notes and an active flag.
 */
namespace TelsaTo.Domain
{
  using PbxConnector;

  public class CallColorStyle
  {

    public int BackColorNum { get; set; }

    public int ForeColorNum { get; set; }

    public int Column { get; set; }

    public object MatchValue { get; set; }

    public string StringSql { get; set; }

    public string Notes { get; set; }

    public bool IsActive { get; set; }

  
  }
}
