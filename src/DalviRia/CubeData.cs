/*
 * Holds the parent entity id and child node name that Cube passes to AttachEntity; the constructor
 * takes the entity id last.
 */
namespace DalviRia
{
    public class CubeData : EntityData
    {
        private int parentId;

        private string parentName;


        public int ParentId
        {
            get { return parentId; }
        }

        public string ParentName
        {
            get { return parentName; }
        }

        public CubeData(int parentId,string parentName,int entityId)
        : base(entityId)
        {
            this.parentId = parentId;
            this.parentName = parentName;
        }
    }
}
