// Stand-in for Tacticsoft's table view: every row is a cell asked of the data source and parented
// under the view in row order; cells of the last load are kept for reuse. It scrolls nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour
    {
        public string reuseIdentifier => GetType().Name;
    }

    public class TableView : MonoBehaviour
    {
        ITableViewDataSource source;
        List<TableViewCell> reusable = new List<TableViewCell>();

        public float scrollY { get; set; }

        public ITableViewDataSource dataSource
        {
            get => source;
            set { source = value; ReloadData(); }
        }

        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            TableViewCell cell = reusable.Find(c => c.reuseIdentifier == reuseIdentifier);
            reusable.Remove(cell);
            return cell;
        }

        public void ReloadData()
        {
            foreach (Transform t in transform)
                reusable.Add(t.GetComponent<TableViewCell>());
            transform.DetachChildren();
            for (int row = 0; row < source.GetNumberOfRowsForTableView(this); row++)
                source.GetCellForRowInTableView(this, row).transform.SetParent(transform, false);
        }
    }
}
