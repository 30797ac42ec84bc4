/*
 * Simulates a damped spring for one float value, advanced by the caller through Update. The pull
 * equals (target - value) * strength, since the absolute difference times its sign is the signed
 * difference. Velocity is updated first and value then moves by the new velocity. For example,
 * with strength 1, damper 0, target 1 and deltaTime 0.1, one step from rest gives velocity 0.1 and
 * value 0.01.
 */
using UnityEngine;

public class Spring
{
    private float strength;
    private float damper;
    
    private float target;
    private float velocity;
    private float value;

    public void Update(float deltaTime)
    {
        float direction = (target - value) >= 0 ? 1f : -1f;
        float force = Mathf.Abs(target - value) * strength;
        this.velocity += (force * direction - velocity * damper) * deltaTime;
        this.value += velocity * deltaTime;
    }
    
    /// <summary>
    /// Clears motion and position but keeps target, strength and damper.
    /// </summary>
    public void Reset()
    {
        velocity = 0;
        value = 0;
    }

    public void SetValue(float value)
    {
        this.value = value;
    }
    
    public void SetTarget(float target)
    {
        this.target = target;
    }
    
    public void SetDamper(float damper)
    {
        this.damper = damper;
    }
    
    public void SetStrength(float strength)
    {
        this.strength = strength;
    }
    
    public void SetVelocity(float velocity)
    {
        this.velocity = velocity;
    }

    public float Value
    {
        get => value;
    }
}
