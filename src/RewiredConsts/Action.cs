/*
 * Defines named integer ids for Rewired input actions, so code can ask Rewired for an action by
 * constant rather than by a literal number. Each constant has an ActionIdFieldInfo attribute that
 * puts it in the Default category and gives it a display name. The numbers are neither contiguous
 * nor in declaration order, so no id can be worked out from its neighbours.
 */
using Rewired;
using Rewired.Dev;

namespace RewiredConsts {
    /// <summary>
    /// Because these are const, each value is copied into the calling code at compile time.
    /// Changing one here means recompiling every assembly that reads it, or those assemblies keep
    /// the old number.
    /// </summary>
    public static class Action {
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "A Button")]
        public const int A = 0;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "B Button")]
        public const int B = 1;
        /// <summary>
        /// X is 3 and Y is 2, so the ids do not follow the order in which the face buttons are
        /// declared. Refer to them by name rather than by position.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "X Button")]
        public const int X = 3;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Y Button")]
        public const int Y = 2;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "DPadY Axis")]
        public const int DPadY = 4;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "DPadX Axis")]
        public const int DPadX = 5;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Bumper")]
        public const int LB = 6;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Bumper")]
        public const int RB = 7;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Trigger")]
        public const int LT = 8;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Trigger")]
        public const int RT = 9;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Start Button")]
        public const int Start = 10;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Select Button")]
        public const int Select = 11;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Stick Button")]
        public const int Left_Stick_Button = 12;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Stick Button")]
        public const int Right_Stick_Button = 13;
        /// <summary>
        /// The mouse ids skip 15: MouseX is 14 and MouseY is 16.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "MouseX")]
        public const int MouseX = 14;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "MouseY")]
        public const int MouseY = 16;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Vertical")]
        public const int Vertical = 17;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Horizontal Axis")]
        public const int Horizontal = 18;
        /// <summary>
        /// The stick axes use ids 19 to 22, and each stick's X and Y ids sit next to each other:
        /// left is 19 and 20, right is 21 and 22.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Stick X Axis")]
        public const int LeftStickX = 19;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Stick X Axis")]
        public const int RightStickX = 21;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Stick Y Axis")]
        public const int LeftStickY = 20;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Stick Y Axis")]
        public const int RightStickY = 22;
        /// <summary>
        /// The four d-pad button ids jump to 67 through 70. They are kept apart from the d-pad axis
        /// ids, DPadY 4 and DPadX 5.
        /// </summary>
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dpad Up")]
        public const int DpadUp = 67;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dpad Right")]
        public const int DpadDown = 68;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dpad Down")]
        public const int DpadRight = 69;
        [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dpad Left")]
        public const int DpadLeft = 70;
    }
}
