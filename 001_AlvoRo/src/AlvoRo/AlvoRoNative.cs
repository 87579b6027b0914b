/*
 * Declares an empty public class in the AlvoRo namespace with no members.
 */
namespace AlvoRo {
    public class AlvoRoNative {
        
    }
}
