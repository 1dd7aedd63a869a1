using System;

namespace CalculationServer.Services
{
    /// <summary>
    /// A stored bar code with the object it belongs to.
    /// </summary>
    public struct BarCodeStruct
    {
        public string Code;
        public Guid ChapterId;
        public Guid ChildChapterId;
        public Guid ObjectId;

        public BarCodeStruct(string code, Guid chapterId, Guid childChapterId, Guid objectId)
        {
            Code = code;
            ChapterId = chapterId;
            ChildChapterId = childChapterId;
            ObjectId = objectId;
        }
    }
}
