/*
 * Holds a spreadsheet's integer Id and its Name as plain transfer data.
 */
namespace Weldemex.Dashboard.Models.Dto;

public class Spreadsheet
{
    public int Id { get; set; }
    public string Name { get; set; }
}
