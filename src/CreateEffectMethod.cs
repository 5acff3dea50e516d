/// <summary>
/// Builds an effect from its parameters (EffectBuilder keeps one per effect type).
/// </summary>
public delegate XEffect CreateEffectMethod(JsonTree ps);
