/*
 * The playfield edge an enemy comes in from (EnemyPortal); Right is the default.
 */
public enum Side
{
    Right,
    Left,
    Top,
    Bottom
}
