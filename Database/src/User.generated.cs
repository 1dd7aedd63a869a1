/*
 * Gives User the fixed IType.TypeId 1008 through the partial class.
 */
using Calculation.Interfaces;
namespace Calculation.Database {
public partial class User : DBObject, IType {
        int IType.TypeId { get { return 1008; } }
}
}
