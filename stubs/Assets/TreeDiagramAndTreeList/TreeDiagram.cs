// Stand-in for the TreeDiagramAndTreeList asset, not available here.
// The tree component keeps its series of items and the current item; SelectItem(id) is what a user's click on an item
// does (it raises option.itemSelectEvent).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TreeDiagramAndTreeList
{
    public class Data
    {
        public string id, name, status;
        public int statusColorIndex;
        public bool check, expend;
    }

    public class Series
    {
        public string id;
        public List<Data> dataList = new List<Data>();
    }

    public class TreeData { public List<Series> series = new List<Series>(); }
    public class TreeOption { public UnityEvent<string> itemSelectEvent = new UnityEvent<string>(); }
    public class TreeItem { public Data data; }

    public class TreeDiagram : MonoBehaviour
    {
        public TreeData data = new TreeData();
        public TreeOption option = new TreeOption();
        public TreeItem currentItem;
        // how many times the tree was redrawn
        public int refreshes;

        public void Refresh() { refreshes++; }

        public void UnSelectAllItems()
        {
            foreach (Series s in data.series)
                if (s.dataList != null) foreach (Data d in s.dataList) d.check = false;
        }

        public Data FindItem(string id)
        {
            foreach (Series s in data.series)
                if (s.dataList != null) foreach (Data d in s.dataList) if (d.id == id) return d;
            return null;
        }

        // the item becomes the current one and the select event is raised with its id; false if there is no such item
        public bool SelectItem(string id)
        {
            Data d = FindItem(id);
            if (d == null) return false;
            currentItem = new TreeItem { data = d };
            option.itemSelectEvent.Invoke(id);
            return true;
        }
    }
}
