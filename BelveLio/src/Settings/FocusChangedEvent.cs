/*
 * Declares the focus-change and previous/next button click delegates, both taking plain EventArgs.
 */
using System;

namespace BelveLio.Settings
{
    public delegate void FocusChangedEvent(object sender, EventArgs e);

    public delegate void PrevNextButtonClickEvent(object sender, EventArgs e);


}
