/*
 * Shows the recorded data as a scrolling table and acts as the table view's data source. show
 * enables download when data is available, switches between the content children, fills the first
 * row and binds the table. The row count comes from DataManager.GraphDataCount and each cell from
 * getRow.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class TableScreen : ScreenBase, ITableViewDataSource
{
    public Transform content;
    public TableView tableView;
    public TableRow prefab;
    private Button btnDownload;

    //===================================================================
    public override void init() {

        foreach (Button b in GetComponentsInChildren<Button>()) {
            switch (b.name) {
                case "Btn_Download":
                    b.interactable = false;
                    b.onClick.AddListener(DataManager.Instance.saveData);
                    btnDownload = b;
                    break;
                case "Btn_Back":
                    b.onClick.AddListener(AppManager.Instance.goBack);
                    break;
            }
        }
    }

    //-----------------------------------------------------------------------
    public override void show() {
        base.show();
        bool toggle = DataManager.Instance.DataAvailable;
        btnDownload.interactable = toggle;
        foreach (Transform t in content) {
            // toggle flips before each child, so the children alternate. With two children and
            // data available, the first is hidden, the second is shown, and toggle ends true.
            // Without data it is the reverse and toggle ends false.
            t.gameObject.SetActive(toggle = (!toggle));
        }
        if (toggle) {
            TableRow[] rs = this.GetComponentsInChildren<TableRow>();
            // The first active TableRow is filled from getRow(-1), apart from the indexed rows the
            // table view asks for.
            rs[0].setContent(DataManager.Instance.getRow(-1, false, false));
            tableView.dataSource = this;
            tableView.scrollY = 0; // restore list position
        }
    }

    //-----------------------------------------------------------------------
    public int GetNumberOfRowsForTableView(TableView tableView) {
        return DataManager.Instance.GraphDataCount;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row) {
        // All rows share the prefab's height.
        return (prefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
        TableRow cell = tableView.GetReusableCell(prefab.reuseIdentifier) as TableRow;
        // A new row is made only when the table view has no reusable cell for the prefab's
        // identifier.
        if (cell == null)
            cell = Instantiate(prefab);
        cell.setContent(DataManager.Instance.getRow(row, false, false));
        return cell;
    }
}
