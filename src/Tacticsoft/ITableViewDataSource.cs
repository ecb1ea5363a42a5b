/*
 * Callbacks a TableView uses to get its row count, each row's height and the cell for a row.
 */
namespace Tacticsoft
{
  public interface ITableViewDataSource
  {
    int GetNumberOfRowsForTableView(TableView tableView);
    float GetHeightForRowInTableView(TableView tableView, int row);
    TableViewCell GetCellForRowInTableView(TableView tableView, int row);
  }
}
