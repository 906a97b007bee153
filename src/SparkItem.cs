/*
 * A single spark made of a centre sprite "c" and two crossed sprites "x" and "y". spawn puts it at
 * a world point with a random phase and angular velocity for 1.5 s. Each update then swings it
 * around that point, turns it toward the main camera, and fades the crossed sprites. It
 * deactivates once its time runs out.
 */
using System;
using UnityEngine;


namespace TCar
{
	[Serializable]
	public class SparkItem
	{
		public int index;// index in corresponding spark array
		public GameObject go;
		public GameObject goc;
		public GameObject gox;
		public GameObject goy;
		public SpriteRenderer src;
		public SpriteRenderer srx;
		public SpriteRenderer sry;
		public Vector3 wpos;
		public Vector3 lpos;
		public Vector3 rota;
		public Vector3 rotv;
		public float turn;
		public float time;
		public float x;

		public SparkItem(int i, GameObject go)
		{
			index     = i;
			this.go   = go;
			goc = go.transform.Find("c").gameObject;
			src = goc.GetComponent<SpriteRenderer>();
			gox = go.transform.Find("x").gameObject;
			srx = gox.GetComponent<SpriteRenderer>();
			goy = go.transform.Find("y").gameObject;
			sry = goy.GetComponent<SpriteRenderer>();
			set(Vector3.zero, Vector3.zero, Vector3.zero, 0f);
			// A fresh item has time 0 and is hidden.
			activate(0);// dead
		}

		public void set(Vector3 wpos, Vector3 rota, Vector3 rotv, float time)
		{
			this.wpos = wpos;
			this.lpos = Vector3.zero;
			this.rota = rota;
			this.rotv = rotv;
			this.time = time;
			this.turn = UnityEngine.Random.Range(-5f, 5f) * 360f;
			this.x    = 0f;
		}

		public void spawn(Vector3 worldPos)
		{
			set(
				worldPos,
				UnityEngine.Random.onUnitSphere * Mathf.PI,
				UnityEngine.Random.onUnitSphere * Mathf.PI * 2f,
				1.5f
			);
			activate(1);
			SparkCloud.lives++;
		}

		public void update(float dt)
		{
			// Items still at time 0, including ones never spawned, run one more pass before time
			// goes negative and they stop.
			if(time < 0f)
				return;
			time -= dt;
			if(time <= 0f)
			{	activate(0);// end of life
			}

			// Sine period is 3 s, so over the 1.5 s life sin(x*freq) rises from 0 to 1 at 0.75 s
			// and back to 0. The alpha cd is full while sin ≥ 0.83, and the swing radius d grows
			// from 0.05 to 0.45.
			float freq = 2f/3f * Mathf.PI;
			float cd = Mathf.Clamp01(Mathf.Sin(x * freq) * 1.2f);
			float d = 0.05f + Mathf.Clamp01(Mathf.Sin(x * freq)) * 0.4f;
			// Each axis offset is the sine of its own turning angle, scaled by the current radius.
			lpos.x = Mathf.Sin(rota.x) * d;
			lpos.y = Mathf.Sin(rota.y) * d;
			lpos.z = Mathf.Sin(rota.z) * d;
			rota += rotv * dt;

			go.transform.position = wpos + lpos;
			go.transform.LookAt(SparkMaster.sm.mainCamera.transform.position);

			// Only the x and y sprites fade; the centre sprite keeps its alpha.
			srx.color = new Color(srx.color.r, srx.color.g, srx.color.b, cd);
			sry.color = new Color(sry.color.r, sry.color.g, sry.color.b, cd);

			x += dt;
			// Counts this spark as alive for the next SparkCloud.updateFrame.
			SparkCloud.lives++;
		}

		private void activate(int a)
		{
			go.SetActive((a > 0));
		}
	}// class SparkItem
}// namespace
