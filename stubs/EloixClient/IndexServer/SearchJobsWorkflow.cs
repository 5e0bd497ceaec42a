// Stand-in for the search, job and workflow types of the Index Server client API
// (EloixClient.IndexServer): find criteria and results, processTrees/processFindResult jobs and
// their states, workflow diagrams, nodes and tasks.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    // ---- search ----

    public class FindInfo
    {
        public FindOptions findOptions;
        public FindByIndex findByIndex;
        public FindChildren findChildren;
        public FindByVersion findByVersion;
        public FindByType findByType;
    }

    public class FindOptions
    {
        public bool inclDeleted;
    }

    /// <summary>Criteria on the object's own fields and index lines; "*" works as a wildcard.</summary>
    public class FindByIndex
    {
        public string name;
        public string maskId;
        public string pathId;
        public string desc;
        public ObjKey[] objKeys;
    }

    /// <summary>Limits a search to the tree below parentId down to endLevel.</summary>
    public class FindChildren
    {
        public string parentId;
        public bool mainParent;
        public int endLevel = 1;
    }

    public class FindByVersion
    {
        public string versionMD5;
    }

    public class FindByType
    {
        public bool typeStructures;
        public bool typeDocuments;
    }

    public class FindResult
    {
        public string searchId;
        public Sord[] sords;
        public bool moreResults;
    }

    // ---- jobs ----

    public class NavigationInfo
    {
        public string[] startIDs;
        public bool ignoreDocuments;
    }

    public class ProcessInfo
    {
        public string desc;
        public ProcessCountElements procCountElem;
        public ProcessFulltext procFulltext;
        public ProcessMoveDocumentsToStoragePath procMoveDocumentsToStoragePath;
    }

    public class ProcessCountElements
    {
        public CountResult countResult;
    }

    public class CountResult
    {
        public long structCount;
        public long docCount;
        public long docBytesCount;
        public long docAttachCount;
        public long attBytesCount;
        public long docVersionsCount;
        public long otherDocVersBytesCount;
        public long otherAttachVersionsCount;
        public long otherAttVersBytesCount;
    }

    public class ProcessFulltext
    {
        public bool addToFulltext;
    }

    public class ProcessMoveDocumentsToStoragePath
    {
        public string pathId;

        public ProcessMoveDocumentsToStoragePath()
        {
        }

        public ProcessMoveDocumentsToStoragePath(string pathId)
        {
            this.pathId = pathId;
        }
    }

    public class JobState
    {
        public string jobGuid;
        public string jobName;
        public bool jobRunning;
        public int countProcessed;
        public int countErrors;
        public string startDateIso;
        public string endDateIso;
        public ProcessInfo procInfo;
    }

    // ---- workflow ----

    /// <summary>A workflow: a template (template == true) or a flow started on an object.</summary>
    public class WFDiagram
    {
        public int id;
        public string guid;
        public string name;
        public int objId;
        public int ownerId;
        public string ownerName;
        public int prio = 1;
        public bool template;
        public bool done;
        public string startDateIso;
        public string completionDateIso;
        public List<WFNode> nodes = new List<WFNode>();
        public List<WFNodeAssoc> matrix = new List<WFNodeAssoc>();
    }

    /// <summary>A connection from one node to a following node.</summary>
    public class WFNodeAssoc
    {
        public int nodeFrom;
        public int nodeTo;
    }

    public class WFNode
    {
        public int id;
        public int flowId;
        public string name;
        public string comment;
        public int type;
        public int userId = -1;
        public string userName;
        public int delegateUserId = -1;
        public string onEnter;
        public string onExit;
        public string yesNoCondition;
        /// <summary>The form of the node, "[formname(...)]"; empty when the node has none.</summary>
        public string formSpec;
        /// <summary>Days the node may stay active; after that it escalates to the flow's owner (0: no limit).</summary>
        public int timeLimitDays;
        public string enterDateIso;
        public string exitDateIso;
        public string postponeDateIso;
        public bool active;
        public bool done;
    }

    public class WFEditNode
    {
        public WFNode node;
        public WFNode[] succNodes;
    }

    /// <summary>A task of a user: an active workflow node with its flow and object.</summary>
    public class WFCollectNode
    {
        public int flowId;
        public int nodeId;
        public string flowName;
        public string nodeName;
        public int objId;
        public string objGuid;
        public string objName;
        public int userId;
        public string userName;
        public int prio;
        public string comment;
        public string activateDateIso;
        public string postponeDateIso;
        /// <summary>The form of the node (WFNode.formSpec).</summary>
        public string formSpec;
        /// <summary>The node is past its time limit (WFNode.timeLimitDays).</summary>
        public bool overTime;
    }
}
