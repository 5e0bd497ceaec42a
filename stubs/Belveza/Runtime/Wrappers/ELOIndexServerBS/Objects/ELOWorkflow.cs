// Stand-in for the workflow types of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects): workflow diagrams (templates and running
// flows), their nodes, and the template table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EloixClient.IndexServer;
using EloixClient.Server;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOWorkflowDiagram
    {
        internal ELOWorkflowDiagram(WFDiagram d)
        {
            ID = d.id;
            Name = d.name;
            ObjID = d.objId.ToString();
            Priority = d.prio;
            IsTemplate = d.template;
            foreach (WFNode n in d.nodes)
                Nodes.Add(new ELOWorkflowNode(n, this));
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string ObjID { get; set; }
        public int Priority { get; set; }
        public bool IsTemplate { get; }
        public List<ELOWorkflowNode> Nodes { get; } = new List<ELOWorkflowNode>();
    }

    public class ELOWorkflowNode
    {
        internal ELOWorkflowNode(WFNode n, ELOWorkflowDiagram parent)
        {
            Parent = parent;
            Id = n.id;
            FlowId = n.flowId;
            Name = n.name;
            Comment = n.comment;
            Type = n.type;
            UserId = n.userId;
            UserName = n.userName;
            OnEnter = n.onEnter;
            OnExit = n.onExit;
            YesNoCondition = n.yesNoCondition;
            EnterDate = IsoDate.Parse(n.enterDateIso);
            ExitDate = IsoDate.Parse(n.exitDateIso);
            IsActive = n.active;
        }

        public ELOWorkflowDiagram Parent { get; }
        public int Id { get; set; }
        public int FlowId { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public int Type { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string OnEnter { get; set; }
        public string OnExit { get; set; }
        public string YesNoCondition { get; set; }
        public DateTime EnterDate { get; set; }
        public DateTime ExitDate { get; set; }
        public bool IsActive { get; }
    }

    /// <summary>The workflow templates as a table (columns Name and Hidden), each row with its diagram.</summary>
    public class ELOWorkflowTable : DataTable
    {
        public ELOWorkflowTable()
        {
            Columns.Add("Name", typeof(string));
            Columns.Add("Hidden", typeof(bool));
        }

        protected override Type GetRowType() => typeof(ELOWorkflowTableRow);

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ELOWorkflowTableRow(builder);

        internal void AddDiagram(ELOWorkflowDiagram diagram)
        {
            var row = (ELOWorkflowTableRow)NewRow();
            row["Name"] = diagram.Name;
            row["Hidden"] = diagram.Name != null && diagram.Name.StartsWith(".");
            row.Diagram = diagram;
            Rows.Add(row);
        }
    }

    public class ELOWorkflowTableRow : DataRow
    {
        internal ELOWorkflowTableRow(DataRowBuilder builder) : base(builder)
        {
        }

        public ELOWorkflowDiagram Diagram { get; internal set; }
    }
}
