/*
 * Animates a ball flying into the current Yeti. Yeti health drops as soon as Play runs, and the
 * health display is updated only when the flight ends. The ball pulses to 1.5× scale and back
 * (0.2s + 0.3s) while it moves to the Yeti over 0.5s, then it returns to the pool and spawns a hit
 * particle.
 */
using UnityEngine;
using Holoville.HOTween;

public class YetiAttackBall : BMRecycler {

	public Sprite[] sprites;
	private SpriteRenderer spriteRenderer;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public void Play(Vector3 scale, int index) 
	{
        if (Yeti.Current == null)
        {
            return;
        }
			
        // Health is lowered only while positive, so it never goes below zero.
        if (JMFUtils.GM.YetiHealth > 0)
            JMFUtils.GM.YetiHealth--;

		transform.localScale = scale;

        Vector3 targetPos = Yeti.Current.transform.position;
        // The target sits one unit lower on z than the Yeti.
        targetPos.z -= 1f;

		spriteRenderer.sprite = sprites[index];

		Sequence s = new Sequence(new SequenceParms().OnComplete(delegate() { 
            BMPool.Abandon(gameObject);
            ParticlePlayer item = BMPool.GetItem<ParticlePlayer>("AttackParticle", JMFUtils.GM.transform);
            item.transform.position = targetPos;
            // The particle appears 0.7 units below the Yeti.
            item.transform.Translate(0f, -0.7f, 0f);
            item.Play();

            JMFRelay.FireOnChangeYetiHealthForDisplay(JMFUtils.GM.YetiHealth);
        } ));
		
		TweenParms p = new TweenParms().Prop("localScale",scale*1.5f).Ease(EaseType.EaseOutQuad);

		s.Append(HOTween.To(transform,0.2f,p));
		
		p = new TweenParms().Prop("localScale",scale).Ease(EaseType.EaseOutQuad);

		s.Append(HOTween.To(transform,0.3f,p));
		
		p = new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseInQuad);

		s.Insert(0,HOTween.To(transform,0.5f,p));
		s.Play();	
	}
}
