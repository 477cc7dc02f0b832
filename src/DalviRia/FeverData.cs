/*
 * Parent entity id and child node name that Fever attaches to; as with CubeData, the entity id is
 * the last constructor argument.
 */
namespace DalviRia
{
    class FeverData : EntityData
    {
        private int parentId;

        private string parentName;


        public int ParentId
        {
            get
            {
                return parentId;
            }
        }

        public string ParentName
        {
            get
            {
                return parentName;
            }
        }

        public FeverData(int parentId,string parentName,int entityId):base(entityId)
        {
            this.parentId = parentId;
            this.parentName = parentName;
        }
    }
}
