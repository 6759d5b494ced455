// Stands in for XCoolForm, an outside skinned-form library that no package registry serves.
// Form1 only needs it as its base class, so a plain Form is enough here.
namespace XCoolForm
{
    public class XCoolForm : System.Windows.Forms.Form
    {
    }
}
