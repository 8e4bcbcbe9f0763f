/*
 * Maps a short gender code to a readable description on first read and keeps it. A description
 * assigned through the setter takes precedence over the code.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class Gender
    {
        private string _name = string.Empty;

        public string Code { get; set; }

        public string Description
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Code) && string.IsNullOrEmpty(this._name))
                {
                    // Matching is exact and case-sensitive, so "f" or any unlisted code leaves the
                    // field unchanged and Description returns string.Empty, or whatever was last
                    // assigned. The mapping runs once, so changing Code afterwards keeps the old
                    // description unless Description is first set to an empty string.
                    switch (this.Code)
                    {
                        case "F":
                            this._name = "Female";
                            break;
                        case "FI":
                            this._name = "Female Infant";
                            break;
                        case "M":
                            this._name = "Male";
                            break;
                        case "MI":
                            this._name = "Male Infant";
                            break;
                        case "U":
                            this._name = "Undisclosed";
                            break;
                        case "UI":
                            this._name = "Undisclosed Infant";
                            break;
                        case "X":
                            this._name = "Unspecified";
                            break;
                        case "XI":
                            this._name = "Unspecified Infant";
                            break;
                    }
                }
                return this._name;
            }
            set => this._name = value;
        }
    }
}
