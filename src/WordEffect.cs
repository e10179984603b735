/*
 * Shows a floating word sprite that fades in, rises two units and fades out, then returns itself
 * to the pool. The sprite and the sound come from the word type, and the type also sets how long
 * the word stays on screen.
 */
using UnityEngine;
using Holoville.HOTween;
using jewelmatchking;
using PriveLio.Diagnostics;

public class WordEffect : BMRecycler
{
    private static readonly string[] WORDS = new string[]{"good", "great", "fantastic", "perfect", "awesome", "crazy", "shuffling", "bonustime"};

    public tk2dSprite image;
    private float delay = 0.8f;
    private float wordMoveTime = 1.1f;

    public override void Reset()
    {
        base.Reset();

        transform.localPosition = Vector3.zero;
        image.color = new Color(1f,1f,1f,0f);
    }

    public void ShowWord(WORD_TYPE wordType)
    {
		transform.localPosition = Vector3.zero;

        image.color = new Color(1f,1f,1f,0f);
		Color end = new Color(1f,1f,1f,0f);
        // The enum's integer value indexes WORDS, so the enum order must match this array.
        image.spriteName = WORDS[(int)wordType];
        
		if (wordType == WORD_TYPE.SHUFFLE)
        {
            delay = 0.8f;
			wordMoveTime = 1.1f;
            BMSoundHelper.Play("change_block");
        }
        else if (wordType == WORD_TYPE.BONUS)
        {
            delay = 3.0f;        
			wordMoveTime = 3.5f;            
        }
        else
        {
            delay = 0.8f;
			wordMoveTime = 1.1f;
			// The sound name is built from the word, e.g. "compose_great".
			BMSoundHelper.Play("compose_" + WORDS[(int)wordType]);
        }

		

        // The sequence ends with its longest tween, the rise (1.1s, or 3.5s for bonus). Only then
        // is the object abandoned.
        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate() { BMPool.Abandon(gameObject); } ));
		
		Vector3 dest = transform.localPosition;
        dest.y += 2f;

		TweenParms parms = new TweenParms().Prop("localPosition",dest).Ease(EaseType.EaseOutQuad);
        seq.Append(HOTween.To(transform,wordMoveTime,parms));
        seq.Insert(0,HOTween.To(image,0.3f,"color",Color.white));
        // The fade-out starts at delay. For normal words that is 0.8–1.1s, so it ends with the
        // rise; for bonus it is 3.0–3.3s.
        seq.Insert(delay, HOTween.To(image, 0.3f, "color", end));
        seq.Play();
    }
}
