using System;
using System.Windows.Forms;

namespace velvoTix
{
    // SKELETON: to be filled in (issue 6)
    public class Form1 : Form
    {
    }
}
