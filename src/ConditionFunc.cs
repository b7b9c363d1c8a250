/// <summary>
/// A skill target condition (see SkillConditions), made by ConditionFactory from its name.
/// </summary>
public delegate bool ConditionFunc(Unit source, Unit target, int x, int y);
