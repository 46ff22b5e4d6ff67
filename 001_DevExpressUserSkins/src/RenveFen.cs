/*
 * Supplies a fixed two-string array through one property.
 */
namespace DevExpress.UserSkins
{
    public class RenveFen
    {
        public RenveFen()
        {
        }

        public string[] SkinInfo1
        {
            get
            {
                // A fresh array per read keeps caller edits isolated.
                return new string[] {
                "RenveFen",
                "renvefen."};
            }
        }
    }
}
