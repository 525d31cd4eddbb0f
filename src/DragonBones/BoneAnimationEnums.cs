using System;


namespace DragonBones
{
    internal enum TweenState
    {
        None,
        Once,
        Always
    }
    /// <summary>
    /// - The Tween type.
    /// </summary>
    /// <version>DragonBones 5.1</version>
    /// <language>en_US</language>
    /*/
    /// <summary>
    /// - 补间类型。
    /// </summary>
    /// <version>DragonBones 5.1</version>
    /// <language>zh_CN</language>
    /*/
    public enum TweenType
    {
        /// <summary>
        /// - No tween.
        /// </summary>
        /*/
        /// <summary>
        /// - 不进行补间。
        /// </summary>
        /*/
        None,
        /// <summary>
        /// - Line easing.
        /// </summary>
        /*/
        /// <summary>
        /// - 线性缓动。
        /// </summary>
        /*/
        Line,
        /// <summary>
        /// - Curve easing with { @link DragonBones.Timeline.bezier }.
        /// </summary>
        /*/
        /// <summary>
        /// - 曲线缓动，曲线从 { @link DragonBones.Timeline.bezier } 采样。
        /// </summary>
        /*/
        Curve,
        /// <summary>
        /// - Quad ease in.
        /// </summary>
        /*/
        /// <summary>
        /// - 二次缓入。
        /// </summary>
        /*/
        QuadIn,
        /// <summary>
        /// - Quad ease out.
        /// </summary>
        /*/
        /// <summary>
        /// - 二次缓出。
        /// </summary>
        /*/
        QuadOut,
        /// <summary>
        /// - Quad ease in and out.
        /// </summary>
        /*/
        /// <summary>
        /// - 二次缓入缓出。
        /// </summary>
        /*/
        QuadInOut
    }
    /// <summary>
    /// - The timeline type.
    /// </summary>
    /// <private/>
    public enum TimelineType
    {
        Action = 0,
        ZOrder = 1,

        BoneAll = 10,
        BoneTranslate = 11,
        BoneRotate = 12,
        BoneScale = 13,

        SlotDisplay = 20,
        SlotColor = 21,
        SlotFFD = 22,

        IKConstraint = 30,

        AnimationTime = 40,
        AnimationWeight = 41
    }
}
