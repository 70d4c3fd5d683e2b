/*
 * Lists the colour states of a typed answer, with Error as zero.
 */
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    public enum TypedAnswerColor
    {
        Error = 0,
        Incorrect,
        Missing,
        Correct,
        Normal,
    }

}
